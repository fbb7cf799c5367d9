/*
 * Carries a save-confirmation request whose answer returns in two parts, a nullable dialog result
 * and an overwrite flag, each a named view over the base message's Response and Response2.
 */
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.View;
using System.Windows;

namespace WhiteBoard.View.Messaging
{
    class PowerPointFileSaveConfirmationMessage : ResponsiveInteractionMessage<bool?,bool>
    {
        public PowerPointFileSaveConfirmationMessage() : base()
        {
        }

        public PowerPointFileSaveConfirmationMessage(string messageKey)
            : base(messageKey)
        {
        }

        /// <summary>
        /// Freezable cloning creates new instances here, so the message key is passed on to keep
        /// clones tied to the same key.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PowerPointFileSaveConfirmationMessage(MessageKey);
        }

        public bool? DialogResult
        {
            get { return Response; }
            set { Response = value; }
        }

        public bool IsOverWrite
        {
            get { return Response2; }
            set { Response2 = value; }
        }
    }
}
