namespace Zennelia.Licensing
{
    using System.Collections.Generic;
    using Zennelia.Licensing.ServiceReference;

    /// <summary>
    /// Details object to handle server result and client result tighter. 
    /// </summary>
    internal class ResultDetails
    {
        /// <summary>
        /// Gets or sets the message of the server / msg.
        /// </summary>
        /// <value>
        /// The server msg.
        /// </value>
        internal string Message { get; set; }

        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>
        /// The tip.
        /// </value>
        internal string ToolTip { get; set; }

        /// <summary>
        /// Gets or sets the type of the licence.
        /// </summary>
        /// <value>
        /// The type of the licence.
        /// </value>
        internal LicenceType LicenceType { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        internal LicenceVerifierResult Result { get; set; }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        internal Result Details { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultDetails"/> class.
        /// </summary>
        /// <param name="message">The server MSG.</param>
        /// <param name="toolTip">The tip.</param>
        /// <param name="result">The result.</param>
        /// <param name="licenceType">Type of the licence.</param>
        /// <param name="details">The details.</param>
        internal ResultDetails(string message, string toolTip, LicenceVerifierResult result, LicenceType licenceType, Result details = null)
        {
            // Values are stored as given, with no checks. Null message, tooltip or details are
            // accepted.
            this.Message = message;
            this.ToolTip = toolTip;
            this.LicenceType = licenceType;
            this.Result = result;
            this.Details = details;
        }
    }

    /// <summary>
    /// Detail error to show the error buttons.
    /// </summary>
    internal class ErrorDetails
    {
        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        internal List<ResultDetails> Message { get; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        internal Result Data { get; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        internal LicenceVerifierResult Result { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDetails"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="data">The data.</param>
        /// <param name="result">The result.</param>
        internal ErrorDetails(List<ResultDetails> message, Result data, LicenceVerifierResult result)
        {
            // The list is kept as passed, so later changes by the caller show through Message.
            Message = message;
            Data = data;
            Result = result;
        }
    }
}
