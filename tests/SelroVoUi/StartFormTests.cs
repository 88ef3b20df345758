/*
 * Makes five installation folders, each holding the label file, then runs StartForm's private size
 * check through reflection. The test waits until a message with Id 1340 shows up in the form's
 * _messages list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SelroVo.Dialogs;
using Xunit;
using Zennelia.Tests.SelroVoViews;
using Zennelia.Webservice.Controller;

namespace Zennelia.Tests.SelroVoUi
{
    public class StartFormTests
    {
        // More than four alpha, prerelease or final release installations bring the hint on old installations.
        [Fact]
        public void ManyAlphaAndPrereleaseInstallationsBringTheOldInstallationsHint()
        {
            using (var state = new ViewState())
            using (var form = new StartForm())
            {
                foreach (string release in new[] { "R-2025-1-Alpha1", "R-2025-1-Alpha2", "R-2025-1-Prerelease", "R-2025-1-Finalrelease", "R-2025-2-Alpha1" })
                {
                    File.WriteAllText(Path.Combine(state.Sub(release), SelroVo.Constants.LabelFileInstallation), release);
                }

                // Reading Handle forces the window to be created before the private method runs.
                Assert.NotEqual(System.IntPtr.Zero, form.Handle);
                typeof(StartForm).GetMethod("SetZenneliaDirectorySizeInfoMessages", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                Ui.Until(() => Ui.Field<List<ClientMessageData>>(form, "_messages").Any(m => m.Id == 1340));
            }
        }
    }
}
