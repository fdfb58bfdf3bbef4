/*
 * Keeps settings in one static key-value table. The table is filled from config.xml in the user's
 * isolated storage the first time any value is read, and save writes the whole table back. Setters
 * store bools, ints and strings as given, while getters turn every value into text, with a missing
 * key giving an empty string, and parse it again.
 */
using norvaria;
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Xml;
namespace norvaria
{
	internal class Configuration
	{
		public static string kDefaultServerLoc = "https://client-service.example/client/v2/api";
		/// <summary>
		/// After a load every value is a string, while values from setConfig stay boxed bools or
		/// ints until the next load.
		/// </summary>
		protected static Hashtable sConfig = new Hashtable();
		/// <summary>
		/// test_reinit clears this flag and the table, so the next read loads the file again.
		/// </summary>
		protected static bool sInited = false;
		public static void test_reinit()
		{
			Configuration.sInited = false;
			Configuration.sConfig = new Hashtable();
		}
		public static void setConfig(string inKey, bool inValue)
		{
			// Hashtable.Add throws on a duplicate key, so any existing entry is removed first; the
			// three overloads differ only in the type stored.
			if (Configuration.sConfig.Contains(inKey))
			{
				Configuration.sConfig.Remove(inKey);
			}
			Configuration.sConfig.Add(inKey, inValue);
		}
		public static void setConfig(string inKey, int inValue)
		{
			if (Configuration.sConfig.Contains(inKey))
			{
				Configuration.sConfig.Remove(inKey);
			}
			Configuration.sConfig.Add(inKey, inValue);
		}
		public static void setConfig(string inKey, string inValue)
		{
			if (Configuration.sConfig.Contains(inKey))
			{
				Configuration.sConfig.Remove(inKey);
			}
			Configuration.sConfig.Add(inKey, inValue);
		}
		public static string getString(string inKey, string inDefault)
		{
			string value = Configuration.getString(inKey);
			if (value.Equals(""))
			{
				return inDefault;
			}
			return value;
		}
		public static string getString(string inKey)
		{
			if (!Configuration.sInited)
			{
				// The flag is set before the attempt, so a missing or malformed file is logged
				// once and never retried; the table then holds only values set in code.
				Configuration.sInited = true;
				IsolatedStorageFile isolatedStorageFile = null;
				IsolatedStorageFileStream isolatedStorageFileStream = null;
				try
				{
					isolatedStorageFile = IsolatedStorageFile.GetUserStoreForDomain();
					isolatedStorageFileStream = new IsolatedStorageFileStream("config.xml", FileMode.Open, isolatedStorageFile);
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(isolatedStorageFileStream);
					XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("norvaria");
					// Only the children of the first norvaria element are read, and each child's
					// tag becomes a key with its text as the value: <Form1.W>640</Form1.W> gives
					// key Form1.W and value "640".
					XmlNodeList childNodes = elementsByTagName[0].ChildNodes;
					foreach (XmlNode xmlNode in childNodes)
					{
						Configuration.setConfig(xmlNode.LocalName, xmlNode.InnerText);
					}
				}
				catch (Exception ex)
				{
					Logger.log(ex.ToString());
				}
				finally
				{
					if (isolatedStorageFileStream != null)
					{
						isolatedStorageFileStream.Close();
					}
					if (isolatedStorageFile != null)
					{
						isolatedStorageFile.Dispose();
					}
				}
			}
			if (Configuration.sConfig.Contains(inKey))
			{
				// Concatenating with "" turns a stored bool or int into text, so true becomes
				// "True", which bool.Parse accepts.
				return "" + Configuration.sConfig[inKey];
			}
			return "";
		}
		public static bool getBool(string inKey, bool inDefault)
		{
			string value = Configuration.getString(inKey);
			if (value.Equals(""))
			{
				return inDefault;
			}
			return Configuration.getBool(inKey);
		}
		private static bool getBool(string inKey)
		{
			bool result;
			try
			{
				result = bool.Parse(Configuration.getString(inKey));
			}
			catch (Exception ex)
			{
				Logger.log(ex.ToString());
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Only an empty or missing value selects inDefault; text such as "abc" still ends up as -1
		/// from getInt(inKey).
		/// </summary>
		public static int getInt(string inKey, int inDefault)
		{
			string value = Configuration.getString(inKey);
			if (value.Equals(""))
			{
				return inDefault;
			}
			return Configuration.getInt(inKey);
		}
		public static int getInt(string inKey)
		{
			int result;
			try
			{
				result = int.Parse(Configuration.getString(inKey));
			}
			catch (Exception ex)
			{
				Logger.log(ex.ToString());
				result = -1;
			}
			return result;
		}
		/// <summary>
		/// Truncates config.xml and writes one element per entry under a norvaria root, so every
		/// key must be a valid XML name; entries come out in Hashtable order.
		/// </summary>
		public static void save()
		{
			IsolatedStorageFile userStoreForDomain = IsolatedStorageFile.GetUserStoreForDomain();
			IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream("config.xml", FileMode.Create, userStoreForDomain);
			XmlTextWriter xmlTextWriter = new XmlTextWriter(isolatedStorageFileStream, null);
			xmlTextWriter.WriteStartDocument();
			xmlTextWriter.WriteStartElement("norvaria");
			foreach (DictionaryEntry dictionaryEntry in Configuration.sConfig)
			{
				xmlTextWriter.WriteStartElement((string)dictionaryEntry.Key);
				xmlTextWriter.WriteString(Configuration.getString((string)dictionaryEntry.Key));
				xmlTextWriter.WriteEndElement();
			}
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndDocument();
			xmlTextWriter.Close();
			isolatedStorageFileStream.Close();
			userStoreForDomain.Dispose();
		}
	}
}
