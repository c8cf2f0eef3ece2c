/*
 * Saves and loads settings objects as encrypted XML files, one per type T, under
 * Application.persistentDataPath. SavePref serializes the instance to XML and encrypts it with
 * AESThenHMAC, using SystemInfo.deviceUniqueIdentifier as the password. It then turns the result
 * into UTF-8 bytes, passes them through Util.Compress and writes the file. LoadPref reads the file
 * and undoes those steps in reverse order. ClearPref deletes the file, and all three methods build
 * the same path from typeof(T).
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System.Text;
using Y3.Encryption;


/// <summary>
/// ◯◯◯Prefで作って、あとは好きに保存する。
/// [Serializable]書き好きに空間を作ってクラス構造を整理できる。保存できるのXMLで扱えるプリミティブ型のみ。
/// 
/// T output;
/// T.LoadPref(out output);
/// 
/// output = new T();
/// output.SavePref();
/// 
/// </summary>
/// <typeparam name="T"></typeparam>
namespace Y3.Preferences
{
    /// <summary>
    /// Both methods hand back the same array they receive, so the file holds exactly the UTF-8
    /// bytes of the encrypted string.
    /// </summary>
    public static class Util
    {
        public static byte[] Compress(byte[] raw)
        {

            return raw;

        }

        public static byte[] Decompress(byte[] bytearray)
        {
            return bytearray;
        }
    }

    /// <summary>
    /// T is expected to be the deriving class: SavePref serializes this but names the file after
    /// typeof(T), and LoadPref reads it back as T.
    /// </summary>
    public abstract class BasePref<T> where T : class, new()
    {
        protected BasePref()
        {
        }

        /// <summary>
        /// ローカルストレージからclearする。
        /// </summary>
        public static void ClearPref()
        {
            // typeof(T).ToString() is the full type name, so T = Y3.Game.Options gives
            // persistentDataPath/Y3.Game.Options.yyy.
            string profileFileName = Path.Combine(Application.persistentDataPath, typeof(T).ToString() + ".yyy");
            Debug.Log("delete " + profileFileName);

            if (File.Exists(profileFileName))
            {
                // A failed delete is only logged; the caller is not told.
                try
                {
                    File.Delete(profileFileName);
                }
                catch (Exception e)
                {
                    Debug.LogError("failed to delete" + e.ToString());
                }
            }
        }

        /// <summary>
        /// A missing or unreadable file leaves output as new T() defaults. If the XML fails to
        /// parse, XMLToObject returns null and output also keeps the defaults.
        /// </summary>
        public static void LoadPref(out T output)
        {

            // Set first because an out parameter must be assigned on every return path.
            output = new T();
            string profileFileName = Path.Combine(Application.persistentDataPath, typeof(T).ToString() + ".yyy");

            if (File.Exists(profileFileName) == false)
            {
                return;
            }

            byte[] decompressedbytearray = null;
            try
            {
                decompressedbytearray = Util.Decompress(File.ReadAllBytes(profileFileName));
            }
            catch (Exception e)
            {
                Debug.LogError("ファイルが存在しない " + e.Message);
                return;
            }
            string xmldata2 = Encoding.UTF8.GetString(decompressedbytearray);

            // Uses the same device-identifier password that SavePref encrypts with; if this yields
            // null, XMLToObject's StringReader throws, the error is logged, and null comes back.
            string decodedXMLdata = AESThenHMAC.SimpleDecryptWithPassword(xmldata2, SystemInfo.deviceUniqueIdentifier, 0);

            T loaded = BasePref<T>.XMLToObject<T>(decodedXMLdata, typeof(T));
            if (loaded != null)
            {
                output = loaded;
            }

        }


        public void SavePref()
        {
            string profileFileName = Path.Combine(Application.persistentDataPath, typeof(T).ToString() + ".yyy");

            string data = BasePref<T>.GetXMLFromObject(this);
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            string encodedXMLdata = AESThenHMAC.SimpleEncryptWithPassword(data, SystemInfo.deviceUniqueIdentifier, null);
            byte[] byteArray = Encoding.UTF8.GetBytes(encodedXMLdata);
            // Write errors are not caught here and reach the caller; an existing file is
            // overwritten.
            File.WriteAllBytes(profileFileName, Util.Compress(byteArray));


        }

        /// <summary>
        /// Deserialize an object from an XML string
        /// </summary>
        /// <typeparam name="F"></typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static F XMLToObject<F>(string xml, Type objectType) where F : class, new()
        {
            StringReader strReader = null;
            XmlSerializer serializer = null;
            XmlTextReader xmlReader = null;
            F objectOut = default(F);

            try
            {
                strReader = new StringReader(xml);
                serializer = new XmlSerializer(objectType);
                xmlReader = new XmlTextReader(strReader);
                // With no resolver, the reader does not fetch external DTDs or entities referenced
                // by the XML.
                xmlReader.XmlResolver = null;
                objectOut = serializer.Deserialize(xmlReader) as F;
            }
            catch (Exception exp)
            {
                // Any failure, including null input or malformed XML, is logged and the method
                // returns null, the default of the class type F.
                Debug.Log(exp.ToString());
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }

                if (strReader != null)
                {
                    strReader.Close();
                }
            }

            return objectOut;
        }

        /// <summary>
        /// Serialize an object into an XML string
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string GetXMLFromObject(object o)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter tw = null;
            try
            {
                // Uses the runtime type, so a derived instance is written with its own public
                // fields and properties.
                var ser = new XmlSerializer(o.GetType());
                tw = new XmlTextWriter(sw);
                ser.Serialize(tw, o);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            finally
            {
                sw.Close();
                if (tw != null)
                {
                    tw.Close();
                }
            }

            // StringWriter keeps its text after Close, so this returns whatever was written, which
            // may be empty if serialization failed early.
            return sw.ToString();
        }

    }






}
