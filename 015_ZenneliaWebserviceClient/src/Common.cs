/*
 * A thin wrapper that forwards each call to a Controller.Common instance created in the
 * constructor. It adds no logic of its own, so results and side effects are those of the
 * controller.
 */
using Zennelia.Webservice.Controller;

namespace Zennelia.Webservice.Client
{
    public class Common
    {
        #region members

        private readonly Controller.Common _common;

        #endregion

        #region Constructor

        public Common()
        {
            _common = new Controller.Common();
        }

        #endregion

        #region ClientMethods

        public void SendReleaseInformation()
        {
            _common.SetCustomerReleaseInformation();
        }

        /// <summary>
        /// This wrapper waits on nothing, so when it returns depends only on the controller method.
        /// </summary>
        public void SendReleaseInformationAsync()
        {
            _common.SendCustomerInformationAsync();
        }

        /// <summary>
        /// The result and zenneliaKnr come straight from the controller call.
        /// </summary>
        public bool MayRequestSEMALicence(string semaCustomerNumber, string postalcode, out int zenneliaKnr)
        {
            return _common.MayRequestSEMALicence(semaCustomerNumber, postalcode, out zenneliaKnr);
        }

        #endregion
    }
}
