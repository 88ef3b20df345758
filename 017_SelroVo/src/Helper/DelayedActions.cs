using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SelroVo.Helper
{
    public static class DelayedActions
    {
        /// <summary>
        /// Runs the action after the delay; with a control, on that control's thread, and not at
        /// all when the control is gone by then.
        /// </summary>
        public static void Execute(int milliseconds, Action action, Control invokeOn = null)
        {
            Task.Delay(milliseconds).ContinueWith(t =>
            {
                if (invokeOn == null)
                {
                    action();
                    return;
                }

                if (!invokeOn.IsDisposed && invokeOn.IsHandleCreated)
                {
                    invokeOn.BeginInvoke(action);
                }
            });
        }
    }
}
