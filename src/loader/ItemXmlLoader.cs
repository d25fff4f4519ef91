/*
 * Reads the items XML file without resolving external resources and feeds it to ItemsData. Each
 * item element's attributes go to AddItem, then the attributes of each of its direct child nodes
 * go to AddFrame, in document order.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using data;
using manager;

namespace loader {
	public class ItemXmlLoader {
		
		public ItemXmlLoader() {
			
		}
		
		public static readonly string TAG_KEYFRAME  = "keyframe";
		public static readonly string TAG_ITEM  = "item";
		
		
		public void LoadXml(string path, ItemsData itemsData) {
			
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			
			FileStream fs = File.OpenRead(path);
			doc.Load(fs);
			fs.Close();
			
			XmlElement root = doc.DocumentElement;

			
			XmlNodeList items = root.GetElementsByTagName(TAG_ITEM);
			
			// A failure is logged and sent and ends the loop; items already added stay in
			// itemsData.
			try {
				XmlNode item; 
				for(int i = 0; i < items.Count; i++){
					item = items[i];
					
					itemsData.AddItem(item.Attributes);
					for(int j = 0; j < item.ChildNodes.Count; j++){
						itemsData.AddFrame(item.ChildNodes[j].Attributes);
					}
				}
			}catch (System.Exception e) {
				HttpClientManager.getInstance().SendLog(e);
				Debug.Log(e.StackTrace);
			}
			
			
		}
		
	}
}
