/*
 * Builds a FlowDocument describing a block element and publishes it through the messenger as a
 * SelectedElementDocumentChangedMessage. GetDescription looks for an RTF file in a folder derived
 * from the element type's namespace under the application base directory, and falls back to a
 * localized "DocumentNotFoundText" paragraph when the element is null, the file is missing or
 * loading fails. The class also holds a lazily created shared instance and the static
 * InspectedElement.
 */
namespace Dravevio.NextGenAP.Controls.Models
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using Dravevio.NextGenAP.Controls.BlockElements;
    using Dravevio.NextGenAP.Controls.Messages.AppMessages;
    using Dravevio.Tools.Common.Localization;
    using Dravevio.Tools.Common.Messaging;

    /// <summary>
    /// Provides Business Logic methods for the ElementInspector
    /// </summary>
    public class ElementInspector
    {
        /// <summary>
        /// Singleton instance of the ElementInspector
        /// </summary>
        private static ElementInspector instance;

        /// <summary>
        /// Gets a singleton instance of the ElementInspector
        /// </summary>
        public static ElementInspector Instance
        {
            get
            {
                // The instance is created on the first read and the same object is returned on
                // every later read.
                if (instance == null)
                {
                    instance = new ElementInspector();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets or sets the block the element inspector shows, or null
        /// </summary>
        public static BlockElement InspectedElement { get; set; }

        /// <summary>
        /// Loads the Documentation in a Flowdocument from the sender
        /// </summary>
        /// <param name="sender">Sender instance</param>
        internal static void GetDescription(object sender)
        {
            BlockElement element;
            string fullPath;
            string[] parts;
            FlowDocument doc = new FlowDocument();
            // A null sender casts to null and takes the fallback branch, while a non-null sender
            // that is not a BlockElement throws InvalidCastException here.
            element = (BlockElement)sender;
            if (element != null)
            {
                // Only the last two namespace segments are used, so the namespace needs at least
                // two segments or the index below goes negative.
                parts = element.GetType().Namespace.Split('.');

                // For a type Adder in namespace X.Blocks.Math, the path built here resolves to
                // BaseDirectory\Blocks\Math\Documentation\Adder.rtf.
                fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, parts[parts.Length - 2]);
                fullPath = Path.Combine(fullPath, parts[parts.Length - 1]);
                fullPath = Path.Combine(fullPath, "Documentation");
                fullPath = Path.Combine(fullPath, element.GetType().Name + ".rtf");
                if (File.Exists(fullPath))
                {
                    try
                    {
                        using (FileStream file = File.Open(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // Loading through a range spanning the whole empty document fills it
                            // with the parsed RTF content.
                            new TextRange(doc.ContentStart, doc.ContentEnd).Load(file, DataFormats.Rtf);
                        }
                    }
                    catch
                    {
                        // Any exception while opening or parsing the file yields the same
                        // not-found paragraph as a missing file.
                        Paragraph documentNotAvailablePara = new Paragraph();
                        string documentNotAvailableText = LocalizationManager.Instance["DocumentNotFoundText"];
                        documentNotAvailablePara.Inlines.Add(documentNotAvailableText);
                        doc.Blocks.Add(documentNotAvailablePara);
                    }
                }
                else
                {
                    Paragraph documentNotAvailablePara = new Paragraph();
                    string documentNotAvailableText = LocalizationManager.Instance["DocumentNotFoundText"];
                    documentNotAvailablePara.Inlines.Add(documentNotAvailableText);
                    doc.Blocks.Add(documentNotAvailablePara);
                }
            }
            else
            {
                Paragraph documentNotAvailablePara = new Paragraph();
                string documentNotAvailableText = LocalizationManager.Instance["DocumentNotFoundText"];
                documentNotAvailablePara.Inlines.Add(documentNotAvailableText);
                doc.Blocks.Add(documentNotAvailablePara);
            }

            // The message is published on every path, so subscribers always receive a document,
            // either loaded or fallback.
            Messager.Instance.Publish(new SelectedElementDocumentChangedMessage(doc));
        }
    }
}
