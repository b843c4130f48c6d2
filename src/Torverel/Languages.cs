/*
 * Builds a name-to-text table of localized strings when constructed, by loading an XML text asset
 * for the current language folder from Resources and reading each child of its last top-level
 * node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

namespace Torverel
{
    public class Languages 
	{
        public readonly Dictionary<string,string> Strings;
		public Languages()
        {
            // Resources.Load takes a path without file extension, relative to a Resources folder.
            string route = "XmlFiles/"+LanguageController.GetLangFolder()+"/strings";
            
            TextAsset data = Resources.Load(route, typeof(TextAsset)) as TextAsset;

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched during parsing.
            doc.XmlResolver = null;
            doc.LoadXml(data.text);

            XmlNode tags = doc.LastChild;

            // A wrong root name is only logged; its children are still read below.
            if(tags.Name!="strings")
            {
                Debug.LogError("Failed to load strings.xml");
            }

            int nodeCount = tags.ChildNodes.Count;
                               
			XmlNode node = null;
            Strings = new Dictionary<string, string>();
            for (int i = 0; i < nodeCount; i++)
            {
                try
                {
                    node = tags.ChildNodes.Item(i);
                    // Dictionary.Add throws on a repeated element name, so the first value is kept
                    // and later duplicates are only logged.
                    Strings.Add(node.Name, node.InnerText);
                }
                catch (ArgumentException exc)
                {
                    Debug.Log("ERROR ETIQUETA REPETIDA: " + exc.Message + "\n  ETIQUETA =>" + node.Name);
                }
            }


        }
		
    }
}
