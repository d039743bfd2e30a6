/*
 * Reads map layer definitions from maps.xml in the ELNERIO folder under the common application
 * data directory and keeps them as Layer objects in file order. All loading happens in the
 * constructor. The getters then only read the list, and an index matches the position of its Layer
 * element in the file.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace GARVATRO.BingView
{
    public class LayerConfig
    {
        private List<Layer> layers;

        public LayerConfig()
        {
            // The list is created before the try block, so it exists even if loading fails; the
            // getters then report zero layers, or the layers added before the failure.
            layers = new List<Layer>();

            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                path += @"\ELNERIO\maps.xml";

                XmlDocument doc = new XmlDocument();
                // With no resolver, the load does not fetch external resources the file might
                // reference.
                doc.XmlResolver = null;
                doc.Load(path);
                // GetElementsByTagName matches Layer elements at any depth below the root, not
                // only direct children.
                XmlNodeList documentNodes = doc.DocumentElement.GetElementsByTagName("Layer");

                for (int i = 0; i < documentNodes.Count; i++)
                {
                    Layer la = new Layer();
                    XmlNode layerSettings = documentNodes[i];
                    // Only child nodes named Name, DataSource or URL are read and all others are
                    // ignored; a repeated child overwrites the earlier value.
                    for (int j = 0; j < layerSettings.ChildNodes.Count; j++)
                    {
                        XmlNode setting = layerSettings.ChildNodes[j];
                        if (setting.Name == "Name")
                        {
                            la.Name = setting.InnerText;
                        }
                        else if (setting.Name == "DataSource")
                        {
                            string val = setting.InnerText;
                            // A DataSource text other than the three listed leaves the layer's
                            // DataSource at the enum's default value.
                            if (val == "ldsBing")
                            {
                                la.DataSource = LayerDataSource.ldsBing;
                            }
                            else if (val == "ldsMM")
                            {
                                la.DataSource = LayerDataSource.ldsMM;
                            }
                            else if (val == "ldsXYZ")
                            {
                                la.DataSource = LayerDataSource.ldsXYZ;
                            }
                        }
                        else if (setting.Name == "URL")
                        {
                            la.URL = setting.InnerText;
                        }
                    }
                    // A Layer is added even when it has none of the known children, in which case
                    // its Name stays null.
                    layers.Add(la);
                }
            }
            catch (Exception)
            {
            }
        }

        public string[] getLayerNames()
        {
            string[] strs = new string[layers.Count];
            for (int i = 0; i < layers.Count; i++)
            {
                strs[i] = layers[i].Name;
            }
            return strs;
        }

        public Layer getLayer(int index)
        {
            // Out-of-range indexes, negatives included, give null instead of throwing.
            if ((index >= 0) && (index < layers.Count))
            {
                return layers[index];
            }
            else
            {
                return null;
            }
        }

        public int getLayerCount()
        {
            return layers.Count;
        }

    }
}
