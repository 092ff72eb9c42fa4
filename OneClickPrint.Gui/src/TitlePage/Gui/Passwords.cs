/*
 * Declares the two contracts used when picking a title-page image: a wrapper around an open-file
 * dialog and a way to report that the chosen image is invalid. The wrapper exposes only the
 * settings and result that callers need. Callers set CheckFileExists and Title, call ShowDialog,
 * and read FileName once the dialog has returned.
 */
using System.Windows.Forms;

using CoDIA.Infrastructure.GUI;
using CoDIA.Infrastructure.CoDIAPolicyEngine;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules.IOs;
using CoDIA.BasicDataTypes;
using ZenbeFen.Frameworks.GenericUI.Presentation.CoDIA;
using ZenbeFen.Frameworks.GenericUI.Logic;
using ZenbeFen.Frameworks.GenericUI.Presentation;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.Global;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.MessageManager;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui {
	#region Interface IOpenFileDialogWrapper
	public interface IOpenFileDialogWrapper {
		bool CheckFileExists {
			get;
			set;
		}


		string Title {
			get;
			set;
		}


		/// <summary>
		/// Only a getter is declared, so callers can read the chosen path but cannot preset it
		/// through this interface.
		/// </summary>
		string FileName {
			get;
		}

		/// <summary>
		/// The returned DialogResult tells callers whether to read FileName at all.
		/// </summary>
		DialogResult ShowDialog();
	}
	#endregion // Interface IOpenFileDialogWrapper

	#region Interface ITitlePageInvalidMessage
	public interface ITitlePageInvalidMessage {

		/// <summary>
		/// Outputs the passed error message as a hint which is located under the image selection,
		/// and in a message box.
		/// The message box is only displayed if explicitely wished by the user.
		/// </summary>
		/// <param name="invalidMessage">The error message the user shall be notified about.</param>
		/// <param name="showMessage">Whether the error message shall be ouput in a message box.
		/// Default is output in message box. Only in case no message box is wished for, this should be set to false.</param>
		void ShowInvalidImageMessage(string invalidMessage, bool showMessage = true);

	}
	#endregion // Interface ITitlePageInvalidMessage
}
