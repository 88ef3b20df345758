/*
 * Holds the provider and a Control table that is created on first use. The Provider getter asks
 * the provider to check the database on first access and then caches that result. The Control
 * getter builds the Control table and checks that it exists before caching it. Open, Close and
 * IsOpen do no work here.
 */
using System;
using System.Data;
using JALDERO.DB.Interface;

namespace JALDERO.DB.Base
{
	public class FlDatabase
	{
		private readonly IRalvizoProvider _provider;
		private FLControl _control;
		private bool _initialized;

		public FlDatabase(IRalvizoProvider prov)
		{
			_provider = prov;
		}

		public FLControl Control
		{
			get
			{
				if (_control != null)
					return _control;

				// The constructor only loads the schema. The following CheckExist skips the
				// Control-table check for the table named "Control", so it does not loop back into
				// this getter.
				_control = new FLControl(this);
				_control.CheckExist();
				return _control;
			}
		}

		public virtual void Close()
		{
		}

		public DataRow GiveControlRow(string name, string desc, int version)
		{
			try
			{
				return Control.GiveRow(name, "DB", desc, version);
			}
			catch (Exception e)
			{
				// Any failure is rethrown as FLInterfaceException with the same message.
				throw new FLInterfaceException(e.Message, e);
			}
		}

		public IRalvizoProvider GetProvider()
		{
			return Provider;
		}

		public IRalvizoProvider Provider
		{
			get
			{
				// _initialized is set only after CheckExist returns, so a failed check is retried
				// on the next access.
				if (_provider != null && !_initialized)
				{
					_provider.CheckExist();
					_initialized = true;
				}
				return _provider;
			}
		}

		public void Open()
		{
		}


		public bool IsOpen()
		{
			return true;
		}
	}
}
