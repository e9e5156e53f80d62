/*
 * Dialog that edits a measurement header against a template. The static ShowDialog reads both from
 * streams. On a read failure, or when both are null, it shows an error dialog and stops; otherwise
 * it opens the window. Setting any of the three inputs builds a new view model from their current
 * values and wires its close request to closing the window.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;
using CalvoMex;
using CalvoMex.Properties;
using CalvoMex.UI.Windows;
using CalvoMex.MeasurementHeader.Model;
using CalvoMex.MeasurementHeader.ViewModel;

namespace CalvoMex.MeasurementHeader.View
{
	public partial class MeasurementHeaderWindow : DevExpress.Xpf.Core.DXWindow
	{
		/// <summary>
		/// The view model is the DataContext, so replacing it rebinds the whole window.
		/// </summary>
		public MeasurementHeaderViewModel ViewModel { get => (MeasurementHeaderViewModel)this.DataContext; private set => this.DataContext = value; }
		private Stream _headerStream;
		public Stream HeaderStream
		{
			get => this._headerStream;
			set
			{
				if (this._headerStream != value)
				{
					this._headerStream = value;
					this.RefreshViewModel();
				}
			}
		}
		private Template _headerTemplate;
		public Template HeaderTemplate
		{
			get => this._headerTemplate;
			set
			{
				if (this._headerTemplate != value)
				{
					this._headerTemplate = value;
					this.RefreshViewModel();
				}
			}
		}
		private Header _existingHeader;
		public Header ExistingHeader
		{
			get => this._existingHeader;
			set
			{
				if (this._existingHeader != value)
				{
					this._existingHeader = value;
					this.RefreshViewModel();
				}
			}
		}

		public MeasurementHeaderWindow()
		{
			this.InitializeComponent();
			// This runs before any input is set, so the first view model starts with a null
			// template, header and stream.
			this.ViewModel = new MeasurementHeaderViewModel(this.HeaderTemplate, this.ExistingHeader, null);
			this.ViewModel.CloseRequested += this.ViewModel_CloseRequested;
		}

		private void RefreshViewModel()
		{
			// The object initializer in ShowDialog sets up to three inputs, and each change builds
			// a new view model, so only the last one sees every input.
			this.ViewModel = new MeasurementHeaderViewModel(this.HeaderTemplate, this.ExistingHeader, this.HeaderStream);
			this.ViewModel.CloseRequested += this.ViewModel_CloseRequested;
		}

		private void ViewModel_CloseRequested(object sender, EventArgs e) { this.Close(); }

		public static void ShowDialog(Stream templateStream, Stream headerStream)
		{
			Template template;
			try { template = Model.Template.ReadFromStream(templateStream); }
			catch (IOException)
			{ EZMDialogView.Show(strings.A_TemplateIOException_255, strings.A_Warning_255, MessageBoxButton.OK, MessageBoxImage.Error); return; }
			catch (FormatException)
			{ EZMDialogView.Show(strings.A_TemplateFormatException_255, strings.A_Warning_255, MessageBoxButton.OK, MessageBoxImage.Error); return; }

			Header header;
			try { header = Header.ReadFromStream(headerStream); }
			catch (IOException)
			{ EZMDialogView.Show(strings.A_HeaderIOException_255, strings.A_Warning_255, MessageBoxButton.OK, MessageBoxImage.Error); return; }

			// Either one alone is enough, and the window then opens with the other as null.
			if (header is null && template is null)
			{ EZMDialogView.Show(strings.A_NoDataAlert_255, strings.A_Warning_255, MessageBoxButton.OK, MessageBoxImage.Error); return; }

			// The modal ShowDialog blocks until the window closes, so the caller's headerStream,
			// which the view model is given, stays open that long.
			new MeasurementHeaderWindow() { HeaderTemplate = template, ExistingHeader = header, HeaderStream = headerStream }.ShowDialog();
		}
		public static void ShowDialog(string templatePath, string headerPath)
		{
			// OpenOrCreate gives an empty file instead of an error when the header is missing.
			// Both streams are disposed after the dialog returns.
			using (var templateStream = File.OpenRead(templatePath))
			using (var headerStream = File.Open(headerPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
				ShowDialog(templateStream, headerStream);
		}

	}
}
