using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace PELLERIX.Common
{
    /// <summary>
    /// Building report documents from template blocks of a FlowDocument: copies keep their
    /// bindings (so a copy shows the data of its own DataContext) and get their element names
    /// suffixed; and saving a document as XPS.
    /// </summary>
    public static class Report
    {
        /// <summary>
        /// The optional row groups (names starting with "trg") that copySection keeps; any other
        /// one is left out of the copy.
        /// </summary>
        public static List<string> Names = new List<string>();

        static Report()
        {
            // lets XamlWriter write a binding as {Binding ...} instead of its current value
            TypeDescriptor.AddAttributes(typeof(BindingExpression), new TypeConverterAttribute(typeof(BindingConverter)));
        }

        private class BindingConverter : ExpressionConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(MarkupExtension) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(MarkupExtension) && value is BindingExpression)
                {
                    return ((BindingExpression)value).ParentBinding;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        private static T copy<T>(T element, string suffix)
        {
            string xaml = XamlWriter.Save(element);
            xaml = Regex.Replace(xaml, " Name=\"([^\"]*)\"", " Name=\"$1" + suffix + "\"");
            return (T)XamlReader.Parse(xaml);
        }

        public static Section copySection(Section section, string suffix)
        {
            Section result = copy(section, suffix);
            removeOptionalRows(result.Blocks, suffix);
            return result;
        }

        public static TableRowGroup copyTableRowGroup(TableRowGroup rowGroup, string suffix)
        {
            return copy(rowGroup, suffix);
        }

        public static TableRow copyTableRow(TableRow row, string suffix)
        {
            return copy(row, suffix);
        }

        public static Paragraph copyParagraph(Paragraph paragraph, string suffix)
        {
            return copy(paragraph, suffix);
        }

        private static void removeOptionalRows(BlockCollection blocks, string suffix)
        {
            foreach (Block block in new List<Block>(blocks))
            {
                if (block is Section)
                {
                    removeOptionalRows(((Section)block).Blocks, suffix);
                }
                else if (block is Table)
                {
                    Table table = (Table)block;
                    foreach (TableRowGroup group in new List<TableRowGroup>(table.RowGroups))
                    {
                        string name = group.Name.EndsWith(suffix) ? group.Name.Substring(0, group.Name.Length - suffix.Length) : group.Name;
                        if (name.StartsWith("trg") && !Names.Contains(name))
                        {
                            table.RowGroups.Remove(group);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the document's pages to an XPS file, replacing an existing file.
        /// </summary>
        public static void saveToXPS(FlowDocument document, string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            using (XpsDocument xps = new XpsDocument(filename, FileAccess.ReadWrite))
            {
                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xps);
                writer.Write(((IDocumentPaginatorSource)document).DocumentPaginator);
            }
        }
    }
}
