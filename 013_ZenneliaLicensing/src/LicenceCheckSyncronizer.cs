namespace Zennelia.Licensing
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Zennelia.Licensing.Common;

    /// <summary>
    /// Class to handle singleton instance by calling code.
    /// </summary>
    internal class LicenceCheckSyncronizer : IDisposable
    {
        /// <summary>
        /// Whether or not we own the mutex.
        /// </summary>
        private bool _mutexOwner;

        /// <summary>
        /// Named system mutex.
        /// </summary>
        private Mutex _instanceMutex;

        /// <summary>
        /// holds the unique identifier for our License services.
        /// </summary>
        private readonly string _identifier;

        /// <summary>
        /// Secconds to wait for process to get free / Mutex free.
        /// </summary>
        internal const int WaitSeconds = 5;

        #region CTOR
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceCheckSyncronizer"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <remarks>
        /// This code should only be used by the licence check, there;s no need to check whether or not we should lock, as this is the decision of the check method.
        /// The rule is that we should not clash services / instances / tasks .... and should just skip if we can't get ownership.
        /// </remarks>
        internal LicenceCheckSyncronizer(string identifier)
        {
            // The identifier names the system-wide mutex, so it must be stored before the
            // ownership attempt below.
            _identifier = identifier;
            // The constructor makes a single non-waiting attempt. If another process already holds
            // the mutex, IsOwner stays false and the caller is expected to skip its check.
            GetMutexOwnage();
        }
        #endregion

        #region Interactions
        /// <summary>
        /// Gets the mutex ownage.
        /// </summary>
        /// <param name="init">if set to <c>true</c> [init].</param>
        /// <remarks>
        /// This method will be kept internal in case we need to re-aquire ownership.
        /// Without init we will try to get ownership for maximum 5 secconds.
        /// </remarks>
        internal void GetMutexOwnage(bool init = true)
        {
            Logging.Log(LogType.INFO, "GetMutexOwnage Called from procid: " + Process.GetCurrentProcess().Id);

            // If ownership is already held, return early so a second Mutex object is not created
            // over the owned one.
            if (_instanceMutex != null && _mutexOwner)
            {
                // Already have ownership.
                return;
            }

            if (!init)
            {
                // The deadline is fixed once. With 50 ms pauses the loop makes at most about 100
                // attempts in the 5 seconds.
                var dtShouldWait = DateTime.Now.AddSeconds(WaitSeconds);

                while (!_mutexOwner && DateTime.Now < dtShouldWait)
                {
                    // With initiallyOwned true, the out flag is true only when this call created
                    // the named mutex. If the mutex already exists, the flag is false and nothing
                    // is owned.
                    _instanceMutex = new Mutex(true, _identifier, out _mutexOwner);
                    if (!_mutexOwner)
                    {
                        // A failed attempt's handle is dropped before the next try, so handles do
                        // not pile up over the loop.
                        ReleaseMutex();
                    }

                    // The pause applies even after a successful attempt, because the loop
                    // condition is checked only after it.
                    Thread.Sleep(50);
                }

                if (_mutexOwner)
                {
                    Logging.Log(LogType.INFO, "BINGO");
                    // Got ownership just in time (LUCKY YOU!).
                }
                else
                {
                    // Timing out throws nothing. Callers must read IsOwner to learn the outcome.
                    Logging.Log(LogType.INFO, "Coulnd't get Mutex owned in time. Most likely the program just got closed manually and we have no multiple process closing.");
                    Logging.Log(LogType.INFO, "Called from procid: " + Process.GetCurrentProcess().Id);

                    // Couldn't get ownership in time.
                    // Well... still no need to worry for danger - this is the check code...
                    // All other code must check / wait / throw etc.
                }
            }
            else
            {
                // Init path: one attempt only, with no waiting.
                _instanceMutex = new Mutex(true, _identifier, out _mutexOwner);
                if (!_mutexOwner)
                {
                    ReleaseMutex();
                }
            }

            Logging.Log(LogType.INFO, "MutexOwner: " + _mutexOwner);
        }

        /// <summary>
        /// Releases the mutex.
        /// </summary>
        private void ReleaseMutex()
        {
            // Null when no attempt has created a mutex yet.
            if (_instanceMutex == null)
            {
                // We should not have it released now .... just get outta here.
                return;
            }

            try
            {
                _instanceMutex.ReleaseMutex();
                _instanceMutex.Dispose();
            }
            catch (ApplicationException)
            {
                // The mutex can should be applicate to cross-process lifecycles...
                // This may only be thrown if I'm trying to release mutex I don't own.
                // However, this should be handled just fine as it happened for years?
                // Therefor I will leave this ApplicationException - just in case this should mean sth special...
            }
            catch (ObjectDisposedException)
            {
                // Let's just return here.
                // Well... Mutex object might already be gone.. causing this exception elsewhere.
                // This can happen, but will turn out just the same in both cases - so let's just leave it.
            }
            catch (Exception cEx)
            {
                Logging.Log(LogType.WARNING, cEx.ToString());
            }
        }

        /// <summary>
        /// Determines whether we own the MUTEX.
        /// </summary>
        /// <returns>Whether or not we own it.</returns>
        internal bool IsOwner()
        {
            // Reflects only the last attempt. It is false after a failed or timed-out attempt.
            return _mutexOwner;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (_instanceMutex == null)
            {
                // We should not have it released now .... just get outta here.
                return;
            }

            try
            {
                // A Mutex is owned by a thread, so releasing is meant to happen on the thread that
                // acquired it.
                _instanceMutex.ReleaseMutex();
                _instanceMutex.Dispose();
            }
            catch (ApplicationException)
            {
                // The mutex can should be applicate to cross-process lifecycles...
                // This may only be thrown if I'm trying to release mutex I don't own.
                // However, this should be handled just fine as it happened for years?
                // Therefor I will leave this ApplicationException - just in case this should mean sth special...
            }
            catch (ObjectDisposedException)
            {
                // Let's just return here.
                // Well... Mutex object might already be gone.. causing this exception elsewhere.
                // This can happen, but will turn out just the same in both cases - so let's just leave it.
            }
            catch (Exception cEx)
            {
                Logging.Log(LogType.WARNING, cEx.ToString());
            }
        }
        #endregion
    }
}
