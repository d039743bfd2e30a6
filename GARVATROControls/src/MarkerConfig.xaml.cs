/*
 * Edits an ordered list of marker items, each with a small image and a 2D image, and moves that
 * list between disk and the list box. LoadUserDesign and SaveUserDesign use numbered files
 * positionN.png and positionN_2d.tif in a UserDesign folder under the data folder, extended by
 * Subfolder. The load and save set buttons use an XML marker set, which is zipped on save. Each
 * item's number is its list index plus one, and the delete handler renumbers after every removal
 * so that number stays the file number used on save.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using Microsoft.Win32;

namespace GARVATRO.Controls
{
    public partial class MarkerConfig : UserControl
    {
        /// <summary>
        /// Appended to the UserDesign folder path; empty means the UserDesign folder itself.
        /// </summary>
        string subfolder = "";

        public MarkerConfig()
        {
            InitializeComponent();
        }

        public bool UseUserDesign
        {
            get { return cbUseUserDesign.IsChecked.Value; }
            set { cbUseUserDesign.IsChecked = value; }
        }

        public string Subfolder
        {
            get { return subfolder; }
            set { subfolder = value; }
        }

        public void LoadUserDesign()
        {
            lbMarkers.Items.Clear();

            string dir = Path.Combine(GARVATRODataModel.Instance.DataFolder, "UserDesign\\" + subfolder);

            FileInfo fi;
            // Numbers are scanned from 1 to 999, and the scan stops at the first number with
            // neither file, so a gap ends the list: with position1.png, position2_2d.tif and
            // position4.png on disk, two items load and position4 is ignored.
            for (int i = 1; i < 1000; i++)
            {
                string pSmall = "";
                string p2d = "";
                fi = new FileInfo(Path.Combine(dir, "position" + i.ToString() + ".png"));
                if (fi.Exists)
                    pSmall = fi.FullName;
                fi = new FileInfo(Path.Combine(dir, "position" + i.ToString() + "_2d.tif"));
                if (fi.Exists)
                    p2d = fi.FullName;

                if (pSmall == "" && p2d == "")
                    break;

                // An item with only one of its two files gets an empty path for the other.
                MarkerConfigItem item = MarkerConfigItem.Create(i, pSmall, p2d);
                item.ItemDelete += item_ItemDelete;
                lbMarkers.Items.Add(item);
            }
        }

        /// <summary>
        /// Writes item k to the positionk files through MarkerConfigItem.Save, then deletes the
        /// numbered files beyond the list so a shorter list leaves nothing that LoadUserDesign
        /// would read back; any failure, including creating the folder, is ignored.
        /// </summary>
        public void SaveUserDesign()
        {
            try
            {
                string dir = Path.Combine(GARVATRODataModel.Instance.DataFolder, "UserDesign\\" + subfolder);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                string pSmall;
                string p2d;
                for (int i = 1; i < 1000; i++)
                {
                    pSmall = Path.Combine(dir, "position" + i.ToString() + ".png");
                    p2d = Path.Combine(dir, "position" + i.ToString() + "_2d.tif");
                    // Example: after the second of three items is deleted, the old third item
                    // saves to number 2, and Save moves its position3 files into position2, so at
                    // i = 3 only leftovers remain to delete.
                    if (i <= lbMarkers.Items.Count)
                        (lbMarkers.Items[i - 1] as MarkerConfigItem).Save(pSmall, p2d);
                    else
                        try
                        {
                            if (File.Exists(pSmall))
                                File.Delete(pSmall);
                            if (File.Exists(p2d))
                                File.Delete(p2d);
                        }
                        catch (Exception) { }
                }
            }
            catch (Exception) { }
        }

        void item_ItemDelete(int PositionNumber)
        {
            // PositionNumber is 1-based, while the list index is 0-based.
            int pos = PositionNumber - 1;
            lbMarkers.Items.RemoveAt(pos);

            // Renumbering keeps each item's number equal to its index plus one, which
            // SaveUserDesign and the Count + 1 numbering of new items rely on.
            for (int i = 0; i < lbMarkers.Items.Count; i++)
                (lbMarkers.Items[i] as MarkerConfigItem).PositionNumber = i + 1;
        }

        private void btLoadSet_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = (string)Application.Current.Resources["FileFilter_KMS"];
            if (ofd.ShowDialog() == true)
            {
                // The list is cleared before parsing, so a file that fails part way leaves only
                // the markers read before the error.
                lbMarkers.Items.Clear();
                try
                {
                    XmlDocument doc = new XmlDocument();

                    FileInfo fi = new FileInfo(ofd.FileName);
                    // A .zip is read from its markers.xml entry, the entry btSaveSet_Click writes;
                    // any other extension is parsed as plain XML.
                    if (fi.Extension.ToLower() == ".zip")
                    {
                        MemoryStream stream = new MemoryStream();
                        Ionic.Zip.ZipFile zf = Ionic.Zip.ZipFile.Read(ofd.FileName);
                        string entryName = "markers.xml";
                        // Capacity is preset to the entry's uncompressed size so extraction does
                        // not have to grow the buffer, and Position is reset afterwards because
                        // extraction leaves it at the end.
                        stream.Capacity = (int)zf[entryName].UncompressedSize;
                        zf[entryName].Extract(stream);
                        zf.Dispose();
                        stream.Position = 0;
                        doc.Load(stream);
                        stream.Dispose();
                    }
                    else
                        doc.Load(ofd.FileName);

                    // GetElementsByTagName searches all descendants, so Markers elements are found
                    // at any depth below the root, and Marker elements at any depth within each of
                    // them.
                    foreach (XmlElement xMarkers in doc.DocumentElement.GetElementsByTagName("Markers").OfType<XmlElement>())
                        foreach (XmlElement xMarker in xMarkers.GetElementsByTagName("Marker").OfType<XmlElement>())
                        {
                            System.Drawing.Bitmap bitmapSmall = null;
                            System.Drawing.Bitmap bitmap2D = null;
                            foreach (XmlElement xElem in xMarker.ChildNodes.OfType<XmlElement>())
                            {
                                if (xElem.Name == "Small")
                                {
                                    try
                                    {
                                        // The kept Bitmap is a copy of one built over the stream,
                                        // because a GDI+ bitmap needs its source stream open for
                                        // its lifetime; the copy can outlive the stream disposed
                                        // below. A decode failure leaves this image null.
                                        MemoryStream stream = CourseLoader.readZippedCDATA(xElem.InnerText);
                                        using (System.Drawing.Bitmap loaded = new System.Drawing.Bitmap(stream))
                                            bitmapSmall = new System.Drawing.Bitmap(loaded);
                                        stream.Dispose();
                                    }
                                    catch (Exception) { }
                                }
                                else if (xElem.Name == "Marker2D")
                                    try
                                    {
                                        MemoryStream stream = CourseLoader.readZippedCDATA(xElem.InnerText);
                                        using (System.Drawing.Bitmap loaded = new System.Drawing.Bitmap(stream))
                                            bitmap2D = new System.Drawing.Bitmap(loaded);
                                        stream.Dispose();
                                    }
                                    catch (Exception) { }
                            }
                            // A marker is only added when both images decode; any other marker is
                            // dropped without a message.
                            if (bitmapSmall != null && bitmap2D != null)
                            {
                                MarkerConfigItem item = MarkerConfigItem.Create(lbMarkers.Items.Count + 1, bitmapSmall, bitmap2D);
                                item.ItemDelete += item_ItemDelete;
                                lbMarkers.Items.Add(item);
                            }
                        }
                }
                catch (Exception ex)
                {
                    MessageBoxControl.ShowError(ex.Message);
                }
            }
        }

        private void btSaveSet_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = (string)Application.Current.Resources["SaveFileFilter_KMS"];
            if (sfd.ShowDialog() == true)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // Output shape: GARVATROMarkerSet/Markers/Marker with Small, Marker2D and
                    // Marker3D children, stored as markers.xml inside a zip.
                    doc.AppendChild(doc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\""));
                    XmlElement docroot = doc.CreateElement("GARVATROMarkerSet");
                    doc.AppendChild(docroot);

                    XmlElement eMarkers = doc.CreateElement("Markers");
                    docroot.AppendChild(eMarkers);

                    // Markers are written in list order, which becomes their position order when
                    // the set is loaded back.
                    for (int i = 0; i < lbMarkers.Items.Count; i++)
                    {
                        XmlElement eMarker = doc.CreateElement("Marker");
                        MarkerConfigItem item = lbMarkers.Items[i] as MarkerConfigItem;
                        // Each image is PNG-encoded into memory and turned into text by
                        // writeZippedCDATA, the counterpart of the readZippedCDATA call in
                        // btLoadSet_Click.
                        System.Drawing.Bitmap bitmap = item.getSmallBitmap();
                        // An item without a small image gets no Small child, and btLoadSet_Click
                        // later skips any Marker that lacks Small or Marker2D.
                        if (bitmap != null)
                        {
                            XmlElement eBitmapSmall = doc.CreateElement("Small");
                            MemoryStream stream = new MemoryStream();
                            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                            eBitmapSmall.AppendChild(doc.CreateTextNode(CourseLoader.writeZippedCDATA(stream)));
                            stream.Dispose();
                            eMarker.AppendChild(eBitmapSmall);
                        }
                        bitmap = item.get2DBitmap();
                        if (bitmap != null)
                        {
                            XmlElement eBitmap2D = doc.CreateElement("Marker2D");
                            MemoryStream stream = new MemoryStream();
                            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                            eBitmap2D.AppendChild(doc.CreateTextNode(CourseLoader.writeZippedCDATA(stream)));
                            stream.Dispose();
                            eMarker.AppendChild(eBitmap2D);
                        }
                        if (bitmap != null)
                        {
                            XmlElement eBitmap3D = doc.CreateElement("Marker3D");
                            MemoryStream stream = new MemoryStream();
                            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                            eBitmap3D.AppendChild(doc.CreateTextNode(CourseLoader.writeZippedCDATA(stream)));
                            stream.Dispose();
                            eMarker.AppendChild(eBitmap3D);
                        }
                        eMarkers.AppendChild(eMarker);
                    }

                    // The document is serialised to memory and rewound, then added as the entry
                    // markers.xml, the name btLoadSet_Click looks for. The zip reads the stream
                    // when it is saved, so the stream is disposed only after Save.
                    MemoryStream zipMem = new MemoryStream();
                    doc.Save(zipMem);
                    zipMem.Position = 0;
                    Ionic.Zip.ZipFile zf = new Ionic.Zip.ZipFile();
                    zf.AddEntry("markers.xml", zipMem);
                    zf.Save(sfd.FileName);

                    zf.Dispose();
                    zipMem.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBoxControl.ShowError(ex.Message);
                }
            }
        }

        private void btAddMarker_Click(object sender, RoutedEventArgs e)
        {
            // A new item starts with no images and the next number; unless an image is chosen,
            // Save will delete any existing files at its number.
            MarkerConfigItem item = MarkerConfigItem.Create(lbMarkers.Items.Count+1, "","");
            item.ItemDelete += item_ItemDelete;
            lbMarkers.Items.Add(item);
        }
    }
}
