/*
 * Reads a bird XML file without resolving external resources, then passes the root attributes to
 * setOffset and every keyframe element to addKeyframe. Only addKeyframe errors are caught, logged
 * and sent; file or parse errors reach the caller.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using creature;
using manager;

namespace loader {
	public class BirdXmlLoader {
		
		public BirdXmlLoader() {}
		
		public static string TAG_KEYFRAME  = "keyframe";
		
		
		public void loadXml(string path, BirdController birdController) {
			
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			
			FileStream fs = File.OpenRead(path);
			doc.Load(fs);
			fs.Close();
			
			XmlElement root = doc.DocumentElement;
			
			birdController.setOffset(root.Attributes);
			
			XmlNodeList keyframes = root.GetElementsByTagName(TAG_KEYFRAME);
			
			try {
				birdController.addKeyframe(keyframes);
				
			}catch (System.Exception e) {
				HttpClientManager.getInstance().SendLog(e);
				Debug.Log(e.StackTrace);
			}
			
			
		}
		
	}
}
