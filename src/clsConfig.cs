/*
 * Reads and writes the program's settings as an XML file next to the executing assembly, holding
 * <add key value> entries under configuration/LoggingConfig and configuration/ProcColumnConfig.
 * LoadSettings copies each known key into the public fields, parsing bools and ints as it goes.
 * Column keys take the form ColOrder.<name> and ColVisible.<name> and are matched against
 * ProcColumnName. SaveSettings loads the file or creates it, makes sure both sections exist,
 * overwrites the value of each entry it knows and appends the ones that are missing, leaving
 * unknown entries alone. ProcColumnName, ProcColumnOrder and ProcColumnVisible must be assigned
 * with matching lengths before either call if column settings are to be read or written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

namespace ProcessViewWinApp
{
    /// <summary>
    /// configファイルを制御する
    /// </summary>
    public class clsConfig
    {
        // configファイル
        public string ProductVersion;       // バージョン情報
        /// <summary>
        /// Full path of the settings file, set by the constructor; LoadSettings and SaveSettings
        /// both read it, so it can be changed after construction and before either call.
        /// </summary>
        public string ConfigFilename;       // configファイル名
        /// <summary>
        /// Defaults to true until LoadSettings finds a FormTopMost entry; bool.Parse accepts True
        /// or False in any case, which matches what SaveSettings writes.
        /// </summary>
        public bool FormTopMost;            // TopMost属性
        public string LogSavePath;          // Logファイルの保存path
        /// <summary>
        /// Parsed with int.Parse, so a value that is not a whole number makes LoadSettings throw;
        /// SaveSettings writes it back with ToString.
        /// </summary>
        public int UpdateDispValue;         // 自動更新間隔(msec) 0の場合は手動更新
        public bool CreateByPID;            // PIDのみのlogファイルを作成するかどうか
        public bool CreateBatch;            // バッチファイルを作成するかどうか
        public string LogFilename;          // ログファイル名
        // ProcessListViewのColumn設定
        public string[] ProcColumnName;     // Columnの列名リスト
        /// <summary>
        /// Indexed in step with ProcColumnName: entry i holds the order of column
        /// ProcColumnName[i], so all three arrays need the same length or indexing throws.
        /// </summary>
        public int[] ProcColumnOrder;       // Columnの左から順番
        /// <summary>
        /// Filled the same way as ProcColumnOrder, from ColVisible.&lt;name&gt; entries.
        /// </summary>
        public bool[] ProcColumnVisible;    // Column表示/非表示
        // FSWatch
        public string FSWatchPath;          // FileSystemWatcherの監視path

        public clsConfig()
        {
            // configファイルパスの生成
            Assembly myAssemblyCfg = Assembly.GetExecutingAssembly();
            // The file name is joined straight onto the assembly's full path with no separator, so
            // an assembly at D:\App\app.exe gives D:\App\app.exePV.config in the same folder.
            ConfigFilename = string.Concat(myAssemblyCfg.Location, "PV.config");
            //
            ProductVersion = "";
            // Any setting absent from the file keeps these defaults after LoadSettings, and
            // SaveSettings writes them out as they stand.
            FormTopMost = true;
            LogSavePath = "";
            UpdateDispValue = 0;
            CreateByPID = false;
            CreateBatch = false;
            LogFilename = "";
            FSWatchPath = "";
        }

        /// <summary>
        /// ファイルから取得する
        /// </summary>
        public bool LoadSettings()
        {
            FileInfo fi = new FileInfo(ConfigFilename);
            // When the file is missing, every field keeps its current value and false is returned;
            // only SaveSettings creates the file.
            if (fi.Exists == false)
            {
                Console.WriteLine("configファイルが見つかりません。");
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // Load throws on malformed XML, and that exception is not caught here.
            xmlDoc.Load(fi.FullName);

            // 各項目のセクション
            // これ以上にキーを増やす場合はここに追加する
            string[] appsettingsTag = { "LoggingConfig", "ProcColumnConfig" };

            // The configuration root and both sections must exist: a missing one makes the indexer
            // return null and the inner foreach throws.
            foreach (string elemTag in appsettingsTag)
            {
                // 各項目
                foreach (XmlNode xmlNode in xmlDoc["configuration"][elemTag])
                {
                    // Only add elements carry settings; comments, text and other elements inside a
                    // section are skipped.
                    if (xmlNode.Name == "add")
                    {
                        // Every add element needs a key attribute, and each matched key needs a
                        // value attribute, or GetNamedItem returns null and reading Value throws.
                        // A key is accepted from either section, because the switch does not check
                        // which section it came from.
                        switch (xmlNode.Attributes.GetNamedItem("key").Value)
                        {
                            case "ProductVersion":
                                ProductVersion = xmlNode.Attributes.GetNamedItem("value").Value;
                                break;
                            case "FormTopMost":
                                FormTopMost = bool.Parse(xmlNode.Attributes.GetNamedItem("value").Value);
                                break;
                            case "LogSavePath":
                                LogSavePath = xmlNode.Attributes.GetNamedItem("value").Value;
                                break;
                            case "UpdateDispValue":
                                UpdateDispValue = int.Parse(xmlNode.Attributes.GetNamedItem("value").Value);
                                break;
                            case "CreateByPID":
                                CreateByPID = bool.Parse(xmlNode.Attributes.GetNamedItem("value").Value);
                                break;
                            case "CreateBatch":
                                CreateBatch = bool.Parse(xmlNode.Attributes.GetNamedItem("value").Value);
                                break;
                            case "LogFilename":
                                LogFilename = xmlNode.Attributes.GetNamedItem("value").Value;
                                break;
                            // Unknown keys end up here and are tried as column keys; if
                            // ProcColumnName is null or no name matches, the entry is ignored.
                            default:
                                // Columnの列名順序
                                if (ProcColumnName != null)
                                {
                                    for (int i = 0; i < ProcColumnName.Length; i++)
                                    {
                                        // Example: with ProcColumnName[2] = "PID", the key
                                        // ColOrder.PID sets ProcColumnOrder[2] and ColVisible.PID
                                        // sets ProcColumnVisible[2]; the break stops at the first
                                        // matching name.
                                        if (xmlNode.Attributes.GetNamedItem("key").Value == "ColOrder." + ProcColumnName[i])
                                        {
                                            ProcColumnOrder[i] = int.Parse(xmlNode.Attributes.GetNamedItem("value").Value);
                                            break;
                                        }
                                        else if (xmlNode.Attributes.GetNamedItem("key").Value == "ColVisible." + ProcColumnName[i])
                                        {
                                            ProcColumnVisible[i] = bool.Parse(xmlNode.Attributes.GetNamedItem("value").Value);
                                            break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // True means the file was found and read, not that every key was present.
            return true;
        }

        /// <summary>
        /// 指定したファイルに保存する
        /// </summary>
        public bool SaveSettings()
        {
            XmlDocument xmlDoc = new XmlDocument();
            FileInfo fi = new FileInfo(ConfigFilename);
            // When the file is missing, an empty configuration root with a utf-8 XML declaration
            // is built in memory; it reaches disk only at the Save call at the end.
            if (fi.Exists == false)
            {
                // 新規configファイル
                Console.WriteLine("configファイルが見つかりません。");
                xmlDoc.LoadXml("<configuration></configuration>");
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            }
            else
            {
                // 既存のconfigファイル
                Console.WriteLine("configファイルが見つかりました。");
                // Because the existing file is loaded, entries this class does not know survive,
                // since only matching values are overwritten below.
                xmlDoc.Load(fi.FullName);
            }

            // 各項目のセクションを設定
            // これ以上にキーを増やす場合はここに追加する
            string[] appsettingsTag = { "LoggingConfig", "ProcColumnConfig" };

            foreach (string elemTag in appsettingsTag)
            {
                // Each section is added under configuration only if it is not already there, so
                // the section lookups below can find both.
                createNodeElement(xmlDoc, "configuration", elemTag);
            }

            // Keyと属すセクションと設定する値(object)のハッシュテーブルを作る
            Hashtable ht_KeyAry = new Hashtable();
            // ターゲットデータが存在するかのチェックをするためのハッシュテーブルを作る
            Hashtable ht_ChkVisit = new Hashtable();
            // 値を書き込むためのハッシュテーブルを作る
            Hashtable ht_Val = new Hashtable();

            // 追加されているキーを設定する
            // これ以上にキーを増やす場合はここに追加する
            ht_KeyAry.Add("ProductVersion", "LoggingConfig");
            ht_KeyAry.Add("FormTopMost", "LoggingConfig");
            ht_KeyAry.Add("LogSavePath", "LoggingConfig");
            ht_KeyAry.Add("UpdateDispValue", "LoggingConfig");
            ht_KeyAry.Add("CreateByPID", "LoggingConfig");
            ht_KeyAry.Add("CreateBatch", "LoggingConfig");
            ht_KeyAry.Add("LogFilename", "LoggingConfig");

            // Values are stored as text; bools become True or False through ToString, which
            // bool.Parse in LoadSettings reads back.
            ht_Val.Add("ProductVersion", ProductVersion);
            ht_Val.Add("FormTopMost", FormTopMost.ToString());
            ht_Val.Add("LogSavePath", LogSavePath);
            ht_Val.Add("UpdateDispValue", UpdateDispValue.ToString());
            ht_Val.Add("CreateByPID", CreateByPID.ToString());
            ht_Val.Add("CreateBatch", CreateBatch.ToString());
            ht_Val.Add("LogFilename", LogFilename);

            // Every key starts unvisited; the update pass marks each one it finds in the file, and
            // the rest are appended afterwards.
            ht_ChkVisit.Add("ProductVersion", false);
            ht_ChkVisit.Add("FormTopMost", false);
            ht_ChkVisit.Add("LogSavePath", false);
            ht_ChkVisit.Add("UpdateDispValue", false);
            ht_ChkVisit.Add("CreateByPID", false);
            ht_ChkVisit.Add("CreateBatch", false);
            ht_ChkVisit.Add("LogFilename", false);

            // Column列
            if (ProcColumnName != null)
            {
                // Column keys use the same ColOrder.<name> and ColVisible.<name> form that
                // LoadSettings matches. Two equal names in ProcColumnName make Hashtable.Add throw
                // ArgumentException, and ProcColumnOrder and ProcColumnVisible must be at least as
                // long as ProcColumnName.
                for (int i = 0; i < ProcColumnName.Length; i++)
                {
                    ht_KeyAry.Add("ColOrder." + ProcColumnName[i], "ProcColumnConfig");
                    // The int and the bool are stored boxed and become text through ToString only
                    // when written, for example 3 and True.
                    ht_Val.Add("ColOrder." + ProcColumnName[i], ProcColumnOrder[i]);
                    ht_ChkVisit.Add("ColOrder." + ProcColumnName[i], false);

                    ht_KeyAry.Add("ColVisible." + ProcColumnName[i], "ProcColumnConfig");
                    ht_Val.Add("ColVisible." + ProcColumnName[i], ProcColumnVisible[i]);
                    ht_ChkVisit.Add("ColVisible." + ProcColumnName[i], false);
                }
            }

            // ターゲットデータのアップデート
            foreach (string elemTag in appsettingsTag)
            {
                // 各項目
                foreach (XmlNode xn in xmlDoc["configuration"][elemTag])
                {
                    if (xn.Name == "add")
                    {
                        // Each existing add element needs key and value attributes here; the value
                        // is overwritten in place, so the file keeps its element order and any
                        // extra attributes.
                        string keyName = xn.Attributes.GetNamedItem("key").Value;
                        // Keys not in the tables are left untouched; if the same key appears twice
                        // in the file, both elements get the new value.
                        if (ht_ChkVisit.Contains(keyName))
                        {
                            xn.Attributes.GetNamedItem("value").Value = ht_Val[keyName].ToString();
                            ht_ChkVisit[keyName] = true;
                        }
                    }
                }

            }

            // ターゲットデータが存在しないものの追加
            int keyCount = ht_ChkVisit.Keys.Count;
            IEnumerator ie = ht_ChkVisit.Keys.GetEnumerator();
            // Hashtable yields its keys in no set order, so missing entries are appended in an
            // order that can differ from run to run.
            for (int i = 0; i < keyCount; i++)
            {
                ie.MoveNext();

                string keyName = (string)ie.Current;
                if ((bool)ht_ChkVisit[keyName] == false)
                {
                    string keySect = ht_KeyAry[keyName].ToString();
                    string valData = ht_Val[keyName].ToString();
                    XmlNode newRecord = this.createNodeAsStringValue(xmlDoc, keyName, valData);

                    // Each missing key goes into the section recorded for it in ht_KeyAry, for
                    // example LogFilename into LoggingConfig.
                    xmlDoc["configuration"][keySect].AppendChild(newRecord);
                }
            }

            // configファイルへ書き込み
            xmlDoc.Save(fi.FullName);

            // True is returned whenever Save completes; a failure while loading, parsing or
            // writing comes out as an exception instead.
            return true;
        }

        /// <summary>
        /// Makes sure parentElem has a child named elemName, creating an empty one with no
        /// namespace when the lookup finds none or throws. The parent itself must exist for the
        /// append to succeed.
        /// </summary>
        private void createNodeElement(XmlDocument xmlDocument, string parentElem, string elemName)
        {
            // 親要素を取得する
            XmlNode parentNode = null;
            XmlNode node = null;
            bool result = false;
            try
            {
                node = xmlDocument[parentElem][elemName];
                if (node != null)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }

            if (result == false)
            {
                // 要素を作る
                node = xmlDocument.CreateElement("", elemName, "");
                // 親要素の下に要素ノードを追加する
                xmlDocument[parentElem].AppendChild(node);
                // 親要素を取得する
                parentNode = xmlDocument[parentElem];
                node = parentNode[elemName];
            }
        }

        /// <summary>
        /// Builds a detached &lt;add key value&gt; element owned by xmlDocument; the caller must
        /// append it to a section for it to be saved.
        /// </summary>
        private XmlNode createNodeAsStringValue(XmlDocument xmlDocument, string keyName, string nodeValue)
        {
            // for文で回すとSetNamedItemで上書きされてしまう
            XmlAttribute xmlAttrKey = xmlDocument.CreateAttribute("key");
            XmlAttribute xmlAttrVal = xmlDocument.CreateAttribute("value");
            XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "add", "");

            xmlAttrKey.Value = keyName;
            xmlAttrVal.Value = nodeValue;

            // The key attribute is set before value, so new entries are written with key first.
            xmlNode.Attributes.SetNamedItem(xmlAttrKey);
            xmlNode.Attributes.SetNamedItem(xmlAttrVal);

            return xmlNode;
        }

    }
}
