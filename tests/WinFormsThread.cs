using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit.Sdk;

[assembly: Zennelia.Tests.WinFormsThread]

namespace Zennelia.Tests
{
    /// <summary>
    /// Mono's WinForms synchronization context runs what is posted to it (BackgroundWorker and
    /// WebClient events, await continuations) on the thread that first used it, while xunit may
    /// run a test on another pool thread; the first thread then pumps no messages and the post
    /// never runs. Before each test the context is pointed at the test's thread.
    /// </summary>
    internal sealed class WinFormsThreadAttribute : BeforeAfterTestAttribute
    {
        private static readonly FieldInfo InvokeControl =
            typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);

        public override void Before(MethodInfo methodUnderTest)
        {
            // a new control installs the WinForms context on this thread; the test keeps its own
            SynchronizationContext context = SynchronizationContext.Current;
            var control = new Control();
            control.CreateControl();
            SynchronizationContext.SetSynchronizationContext(context);
            InvokeControl?.SetValue(null, control);
        }
    }
}
