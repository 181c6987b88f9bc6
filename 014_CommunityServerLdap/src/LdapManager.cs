/*
 * Reads LDAP settings from an XML file and uses them to query and change a directory. User and
 * group lookups and user attribute reads and writes go through System.DirectoryServices, while
 * contact entries are replaced, added and deleted through System.DirectoryServices.Protocols. Each
 * instance loads the core attribute names once at construction and uses them to build every
 * DirectorySearcher filter, while attribute groups and contact-sync settings are reread from the
 * file on each call. Server, bind account and authentication come from LdapConnectionConfig.Get
 * for each new connection. Caller-supplied values go into filters through EscapeFilterValue or
 * EscapeSearchPattern, which differ only in whether '*' stays a wildcard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace CommunityServer.Ldap
{
    public class LdapManager
    {
        #region メンバー変数

        /// <summary>
        /// Path set by the second constructor or the LdapConfigPath setter; when null or empty, the
        /// web application's default file is used instead.
        /// </summary>
        internal string ConfigPathOverride;

        /// <summary>
        /// Filled once by either constructor and not reloaded afterwards, so edits to the XML
        /// file's CoreAttributes only take effect for new instances or an explicit set.
        /// </summary>
        internal LdapCoreAttributes CoreAttributesCache;

        #endregion

        #region プロパティ

        public string LdapConfigPath
        {
            get
            {
                // Without an override this branch needs a current HTTP request, because the path
                // is resolved through HttpContext.Current relative to the application root.
                if (string.IsNullOrEmpty(ConfigPathOverride))
                {
                    return HttpContext.Current.Server.MapPath("~/ldapconfig.xml");
                }
                return ConfigPathOverride;
            }
            set { ConfigPathOverride = value; }
        }

        public LdapCoreAttributes LdapCoreAttributes
        {
            get { return CoreAttributesCache; }
            set { CoreAttributesCache = value; }
        }

        #endregion

        #region 初期化

        public LdapManager()
        {
            // Reading the core attributes here means construction fails with an exception if the
            // file is missing or any required CoreAttributes entry is absent.
            LdapCoreAttributes = GetCoreAttributes();
        }

        public LdapManager(string ldapConfigPath)
        {
            // The override must be assigned before GetCoreAttributes runs, since that call reads
            // the file through LdapConfigPath.
            ConfigPathOverride = ldapConfigPath;
            LdapCoreAttributes = GetCoreAttributes();
        }

        #endregion

        #region ユーザー / グループ属性処理

        /// <summary>
        /// ユーザー属性グループ一覧取得
        /// </summary>
        /// <returns>ユーザー属性グループ一覧</returns>
        public List<LdapAttributeGroup> GetLdapAttributeGroups()
        {
            // Parses the XML file on every call; returns null when the root LdapConfig element is
            // missing, and an empty list when it has no UserAttributeGroup children.
            List<LdapAttributeGroup> ldapAttributeGroups = new List<LdapAttributeGroup>();
            XmlDocument doc = new XmlDocument();
            doc.Load(LdapConfigPath);

            // ユーザー属性グループノードを取得
            XmlNode ldapAttributeGroupsNode = doc.SelectSingleNode("LdapConfig");
            if (ldapAttributeGroupsNode == null)
            {
                return null;
            }

            // ユーザー属性グループノードループ
            foreach (XmlNode ldapAttributeGroupNode in ldapAttributeGroupsNode.SelectNodes("UserAttributeGroup"))
            {
                LdapAttributeGroup ldapAttributeGroup = new LdapAttributeGroup();

                ldapAttributeGroup.Name = ldapAttributeGroupNode.Attributes["Name"] != null
                                            ? ldapAttributeGroupNode.Attributes["Name"].Value
                                            : null;

                if (ldapAttributeGroupNode.Attributes["Order"] != null)
                {
                    try
                    {
                        // A non-numeric Order is swallowed by the empty catch, leaving the group
                        // at its default Order value.
                        ldapAttributeGroup.Order = Convert.ToInt32(ldapAttributeGroupNode.Attributes["Order"].Value);
                    }
                    catch (Exception)
                    {
                    }

                }

                // ユーザー属性ノードループ
                foreach (XmlNode ldapAttributeNode in ldapAttributeGroupNode.SelectNodes("UserAttribute"))
                {
                    LdapAttribute ldapAttribute = new LdapAttribute();

                    ldapAttribute.Name = ldapAttributeNode.Attributes["Name"] != null
                                            ? ldapAttributeNode.Attributes["Name"].Value
                                            : null;

                    ldapAttribute.DisplayAs = ldapAttributeNode.Attributes["DisplayAs"] != null
                                                ? ldapAttributeNode.Attributes["DisplayAs"].Value
                                                : null;

                    if (ldapAttributeNode.Attributes["AccessLevel"] != null)
                    {
                        // Only the exact strings ReadOnly and ReadWrite are recognised; any other
                        // spelling, and a missing attribute, both give ReadOnly.
                        switch (ldapAttributeNode.Attributes["AccessLevel"].Value)
                        {
                            case "ReadOnly":
                                ldapAttribute.AccessLevel = LdapAttribute.Access.ReadOnly;
                                break;

                            case "ReadWrite":
                                ldapAttribute.AccessLevel = LdapAttribute.Access.ReadWrite;
                                break;

                            default:
                                ldapAttribute.AccessLevel = LdapAttribute.Access.ReadOnly;
                                break;
                        }
                    }
                    else
                    {
                        ldapAttribute.AccessLevel = LdapAttribute.Access.ReadOnly;
                    }

                    ldapAttributeGroup.LdapAttributes.Add(ldapAttribute);
                }

                ldapAttributeGroups.Add(ldapAttributeGroup);
            }

            // Groups are ordered by ascending Order, e.g. Orders 3, 1, 2 become 1, 2, 3; List.Sort
            // is not stable, so groups with equal Order may not keep file order.
            ldapAttributeGroups.Sort(delegate(LdapAttributeGroup x, LdapAttributeGroup y)
            {
                return Comparer<int>.Default.Compare(x.Order, y.Order);
            }
            );

            return ldapAttributeGroups;
        }

        #endregion

        #region 基本処理

        /// <summary>
        /// Builds an entry bound at the configured server path with the configured account; the
        /// caller searches below it or repoints its Path.
        /// </summary>
        public DirectoryEntry GetDirectoryEntry()
        {
            LdapConnectionConfig con = LdapConnectionConfig.Get();

            DirectoryEntry de = new DirectoryEntry();
            de.Path = con.Server;
            de.Username = con.UserDN;
            de.Password = con.Password;

            string authInfo = con.Authentication;
            // A comma-separated setting such as "Secure, Sealing" is split, each trimmed name
            // parsed with Enum.Parse and OR-ed into the entry's current value; an unknown name
            // makes Enum.Parse throw.
            if (authInfo.Contains(","))
            {
                string[] authenticationTypes = authInfo.Split(',');
                foreach (string s in authenticationTypes)
                {
                    string item = s.Trim();
                    de.AuthenticationType = de.AuthenticationType | (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), item);
                }
            }
            else
            {
                de.AuthenticationType = (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), authInfo);
            }
            return de;
        }

        /// <summary>
        /// 主要属性取得
        /// </summary>
        /// <returns>主要属性</returns>
        public LdapCoreAttributes GetCoreAttributes()
        {
            // Reads the CoreAttributes element of the config file; returns null when the root
            // LdapConfig element is missing.
            LdapCoreAttributes attr = new LdapCoreAttributes();
            XmlDocument doc = new XmlDocument();
            doc.Load(LdapConfigPath);

            // Ldapカスタムノードを取得
            XmlNode ldapNode = doc.SelectSingleNode("LdapConfig");
            if (ldapNode == null)
            {
                return null;
            }

            // 主要属性を取得
            XmlNode coreNode = ldapNode.SelectSingleNode("CoreAttributes");
            // Each of the six name attributes below is required: a missing one stops the load with
            // InvalidOperationException, so no partly filled result is returned.
            if (coreNode.Attributes["UserObjectClass"] != null)
            {
                attr.UserObjectClass = coreNode.Attributes["UserObjectClass"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「UserObjectClass」の項目ないしは値が空欄になっております。ldapconfig.xml中のCoreAttributes属性を確認してください。");
            }

            if (coreNode.Attributes["GroupObjectClass"] != null)
            {
                attr.GroupObjectClass = coreNode.Attributes["GroupObjectClass"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「GroupObjectClass」の項目ないしは値が空欄になっております。ldapconfig.xml中のCoreAttributes属性を確認してください。");
            }

            if (coreNode.Attributes["GroupNameIdentifier"] != null)
            {
                attr.GroupNameIdentifier = coreNode.Attributes["GroupNameIdentifier"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「GroupNameIdentifier」の項目ないしは値が空欄になっております。ldapconfig.xml中のCoreAttributes属性を確認してください。");
            }

            if (coreNode.Attributes["UserEmail"] != null)
            {
                attr.UserEmail = coreNode.Attributes["UserEmail"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「UserEmail」の項目ないしは値が空欄になっております。ldapconfig.xml中のCoreAttributes属性を確認してください。");
            }

            if (coreNode.Attributes["UserDomainName"] != null)
            {
                attr.UserDomainName = coreNode.Attributes["UserDomainName"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「UserDomainName」の項目ないしは値が空欄になっております。ldapconfig.xml中のCoreAttributes属性を確認してください。");
            }

            if (coreNode.Attributes["UserCommonName"] != null)
            {
                attr.UserCommonName = coreNode.Attributes["UserCommonName"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「UserCommonName」の項目ないしは値が空欄になっております。ldapconfig.xml中のCoreAttributes属性を確認してください。");
            }

            // ディレクトリ情報
            if (coreNode.Attributes["PageSize"] != null)
            {
                try
                {
                    attr.PageSize = Convert.ToInt32(coreNode.Attributes["PageSize"].Value);
                }
                catch
                {
                    attr.PageSize = 0;
                }
            }
            else
            {
                attr.PageSize = 0;
            }

            return attr;
        }

        #endregion

        #region 反映処理

        /// <summary>
        /// ユーザー属性を更新
        /// </summary>
        /// <param name="userDN">ユーザーのアカウント名</param>
        /// <param name="newAttributes">書き込みを行う新属性コレクション</param>
        public bool UpdateUserAttributes(string userDN, NameValueCollection oldAttributes, NameValueCollection newAttributes)
        {
            // Writes changed values to the user entry whose UserDomainName attribute equals userDN
            // exactly; returns true when CommitChanges completes, and directory errors propagate
            // as exceptions.
            if (string.IsNullOrEmpty(userDN))
            {
                throw new ArgumentException("ユーザー名が取得できません。");
            }

            DirectoryEntry de = GetDirectoryEntry();

            // 検索を行う
            DirectorySearcher deSearch = new DirectorySearcher();

            // 探索する起点を設定
            deSearch.SearchRoot = de;

            // アカウント検索条件を設定
            deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.UserObjectClass + ")(" +
                              LdapCoreAttributes.UserDomainName + "=" + EscapeFilterValue(userDN) + "))";

            // 検索を実行
            SearchResult deRes = deSearch.FindOne();
            if (deRes != null)
            {
                // Repoints the bound entry from the search root to the matching user, so the
                // property changes below apply to that user.
                de.Path = deRes.Path;
            }

            // Only keys in newAttributes are visited. A non-empty new value that differs from the
            // old one (or has no old one) replaces the attribute; an empty new value removes the
            // first existing value. E.g. old "a", new "a" does nothing; new "" with one stored
            // value clears it.
            foreach (string key in newAttributes.Keys)
            {
                // NameValueCollection returns multiple values under one key joined by commas, so a
                // multi-valued key is compared and written as that single joined string.
                if (newAttributes[key] != oldAttributes[key] && !string.IsNullOrEmpty(newAttributes[key]))
                {
                    de.Properties[key].Value = newAttributes[key];
                }

                if (string.IsNullOrEmpty(newAttributes[key]) && de.Properties[key].Count > 0)
                {
                    de.Properties[key].RemoveAt(0);
                }
            }

            // All staged property changes are sent to the directory in this one commit.
            de.CommitChanges();
            return true;
        }

        #endregion

        #region LDAP情報取得

        /// <summary>
        /// LDAPからユーザーの属性値を取得
        /// </summary>
        /// <param name="userDN">ユーザーのドメイン名</param>
        /// <returns>ユーザー属性情報のコレクション</returns>
        public NameValueCollection GetUserAttributes(string userDN)
        {
            // Returns every value of each attribute named in the configured attribute groups, plus
            // memberOf, for the user whose UserDomainName equals userDN; throws when no such user
            // is found.
            if (string.IsNullOrEmpty(userDN))
            {
                throw new ArgumentException("ユーザー名が取得できません。");
            }

            NameValueCollection attColl = new NameValueCollection();

            // The search below passes the result of GetLdapAttributeGroups straight to foreach, so
            // the config file must contain the LdapConfig root element.
            DirectoryEntry de = GetDirectoryEntry();

            // 検索を行う
            DirectorySearcher deSearch = new DirectorySearcher();

            // 探索する起点を設定
            deSearch.SearchRoot = de;

            // 検索件数
            deSearch.PageSize = LdapCoreAttributes.PageSize;

            // LDAP設定ファイルのuserAttribute内にあるattributesを取得
            foreach (LdapAttributeGroup group in GetLdapAttributeGroups())
            {
                foreach (LdapAttribute att in group.LdapAttributes)
                {
                    deSearch.PropertiesToLoad.Add(att.Name);
                }
            }

            // 所属するグループを強制取得
            deSearch.PropertiesToLoad.Add("memberOf");

            // アカウント検索条件を設定
            deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.UserObjectClass + ")(" +
                              LdapCoreAttributes.UserDomainName + "=" + EscapeFilterValue(userDN) + "))";

            // 検索を実行
            SearchResult deRes = deSearch.FindOne();

            // 検索結果があるかどうかを判定
            if (deRes != null && deRes.Properties != null)
            {
                ICollection propCol = deRes.Properties.PropertyNames;
                foreach (string key in propCol)
                {
                    // Each value of a multi-valued attribute is added separately, so the returned
                    // collection keeps all of them under one key.
                    for (int i = 0; i < deRes.Properties[key].Count; i++)
                    {
                        // テーブル登録用のコレクションにデータを格納
                        if (deRes.Properties[key][i].GetType().FullName == "System.Byte[]")
                        {
                            attColl.Add(key,
                                (Encoding.ASCII.GetString((Byte[])deRes.Properties[key][i])));
                        }
                        else
                        {
                            attColl.Add(key, deRes.Properties[key][i].ToString());
                        }

                    }
                }

                // memberOfプロパティが存在する場合
                if (deRes.Properties["memberOf"] != null)
                {
                    for (int i = 0; i < deRes.Properties["memberOf"].Count; i++)
                    {
                        string itemKey = deRes.Properties["memberOf"][i].ToString();

                        // 属性グループ情報を取得
                        foreach (LdapAttributeGroup group in GetLdapAttributeGroups())
                        {
                            // 属性リストを取得
                            foreach (LdapAttribute attr in group.LdapAttributes)
                            {
                                // 属性リストの中にmemberOfプロパティがなくかつその文字列が含まれていた場合
                                if (attColl[attr.Name] == null && itemKey == attr.Name)
                                {
                                    // コレクションに属性名を追加
                                    attColl.Add(itemKey, "");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A missing user is reported as a general Exception naming the requested DN.
                throw new Exception("検索件数が0です。関連LDAP属性には「" + userDN + "」というDN値は存在しません。");
            }

            return attColl;
        }

        #endregion

        #region Wiki通信用

        /// <summary>
        /// Matches users whose UserDomainName fits searchText, where '*' acts as a wildcard, e.g.
        /// "ab*" finds every name starting with "ab"; other filter characters are escaped.
        /// </summary>
        public List<LdapUser> FindUsersByDomainName(string searchText)
        {
            List<LdapUser> users = new List<LdapUser>();

            DirectoryEntry de = GetDirectoryEntry();

            // 検索を行う
            DirectorySearcher deSearch = new DirectorySearcher();

            // 探索する起点を設定
            deSearch.SearchRoot = de;

            // ドメイン名検索
            deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.UserObjectClass + ")(" +
                              LdapCoreAttributes.UserDomainName + "=" + EscapeSearchPattern(searchText) + "))";

            // 検索件数
            deSearch.PageSize = LdapCoreAttributes.PageSize;

            // 属性追加
            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserDomainName);
            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserEmail);
            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserCommonName);
            // userAccountControl is loaded only so IsEnabledAccount can skip accounts that hold
            // one of its listed values.
            deSearch.PropertiesToLoad.Add("userAccountControl");

            // 検索を実行
            SearchResultCollection deResults = deSearch.FindAll();
            if (deResults != null)
            {
                // 各検索結果をリストに格納
                for (int i = 0; i < deResults.Count; i++)
                {
                    SearchResult deResult = (SearchResult)deResults[i];
                    // Entries rejected by IsEnabledAccount are left out, so the returned list can
                    // be shorter than the result count.
                    if (IsEnabledAccount(deResult))
                    {
                        LdapUser user = new LdapUser();
                        // Each field takes the first value of its attribute, or null when the
                        // entry lacks it.
                        user.Name = GetPropertyValue(deResult, LdapCoreAttributes.UserDomainName);
                        user.Email = GetPropertyValue(deResult, LdapCoreAttributes.UserEmail);
                        user.FriendlyName = GetPropertyValue(deResult, LdapCoreAttributes.UserCommonName);
                        users.Add(user);
                    }
                }
            }
            else
            {
                throw new Exception("検索件数が0です。該当するユーザーは存在しません: " + searchText);
            }

            return users;
        }

        /// <summary>
        /// Same as FindUsersByDomainName except that the filter matches UserCommonName instead of
        /// UserDomainName.
        /// </summary>
        public List<LdapUser> FindUsersByFriendlyName(string searchText)
        {
            List<LdapUser> users = new List<LdapUser>();

            DirectoryEntry de = GetDirectoryEntry();

            // 検索を行う
            DirectorySearcher deSearch = new DirectorySearcher();

            // 探索する起点を設定
            deSearch.SearchRoot = de;

            // ドメイン名検索
            deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.UserObjectClass + ")(" +
                              LdapCoreAttributes.UserCommonName + "=" + EscapeSearchPattern(searchText) + "))";

            // 検索件数
            deSearch.PageSize = LdapCoreAttributes.PageSize;

            // 属性追加
            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserDomainName);
            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserEmail);
            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserCommonName);
            deSearch.PropertiesToLoad.Add("userAccountControl");

            // 検索を実行
            SearchResultCollection deResults = deSearch.FindAll();
            if (deResults != null)
            {
                // 各検索結果をリストに格納
                for (int i = 0; i < deResults.Count; i++)
                {
                    SearchResult deResult = (SearchResult)deResults[i];
                    if (IsEnabledAccount(deResult))
                    {
                        LdapUser user = new LdapUser();
                        user.Name = GetPropertyValue(deResult, LdapCoreAttributes.UserDomainName);
                        user.Email = GetPropertyValue(deResult, LdapCoreAttributes.UserEmail);
                        user.FriendlyName = GetPropertyValue(deResult, LdapCoreAttributes.UserCommonName);
                        users.Add(user);
                    }
                }
            }
            else
            {
                throw new Exception("検索件数が0です。該当するユーザーは存在しません: " + searchText);
            }

            return users;
        }

        /// <summary>
        /// Finds the group whose GroupNameIdentifier equals groupName exactly, then runs one extra
        /// search per member DN; unlike the Find methods, no account-state check is applied.
        /// </summary>
        public List<LdapUser> GetUsersInGroup(string groupName)
        {
            List<LdapUser> users = new List<LdapUser>();

            DirectoryEntry de = GetDirectoryEntry();

            // 検索を行う
            DirectorySearcher deSearch = new DirectorySearcher();

            // 探索する起点を設定
            deSearch.SearchRoot = de;

            // グループ名検索
            deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.GroupObjectClass + ")(" +
                              LdapCoreAttributes.GroupNameIdentifier + "=" + EscapeFilterValue(groupName) + "))";

            deSearch.PropertiesToLoad.Add("member");
            deSearch.PageSize = LdapCoreAttributes.PageSize;

            SearchResult deResults = deSearch.FindOne();
            if (deResults != null)
            {
                // 各グループからユーザーを取得する
                for (int i = deResults.Properties["member"].Count, j = 0; j < i; j++)
                {
                    // The member DN is appended raw and then cut at its first comma, leaving only
                    // the leading RDN; e.g. member "CN=a,OU=b,DC=c" gives
                    // "(&(objectClass=X)(CN=a))" where X is UserObjectClass.
                    deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.UserObjectClass + ")(" + deResults.Properties["member"][j].ToString();
                    deSearch.Filter = deSearch.Filter.Substring(0, deSearch.Filter.IndexOf(',')) + "))";

                    // 属性追加
                    deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserDomainName);
                    deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserEmail);
                    deSearch.PropertiesToLoad.Add(LdapCoreAttributes.UserCommonName);

                    // Matching is by the leading RDN alone across the whole search root, so a
                    // member that no search finds is silently skipped.
                    SearchResult deResult = deSearch.FindOne();
                    if (deResult != null)
                    {
                        LdapUser user = new LdapUser();
                        user.Name = GetPropertyValue(deResult, LdapCoreAttributes.UserDomainName);
                        user.Email = GetPropertyValue(deResult, LdapCoreAttributes.UserEmail);
                        user.FriendlyName = GetPropertyValue(deResult, LdapCoreAttributes.UserCommonName);
                        users.Add(user);
                    }
                }
            }
            else
            {
                throw new Exception("検索件数が0です。LDAPには次のグループ名は存在しません: " + groupName);
            }

            return users;
        }

        /// <summary>
        /// Returns only group names, one LdapGroup per matching entry, using the same '*' wildcard
        /// handling as the user searches.
        /// </summary>
        public List<LdapGroup> FindGroupsByName(string searchText)
        {
            List<LdapGroup> groups = new List<LdapGroup>();

            DirectoryEntry de = GetDirectoryEntry();

            // 検索を行う
            DirectorySearcher deSearch = new DirectorySearcher();

            // 探索する起点を設定
            deSearch.SearchRoot = de;

            deSearch.Filter = "(&(objectClass=" + LdapCoreAttributes.GroupObjectClass + ")(" + LdapCoreAttributes.GroupNameIdentifier + "=" + EscapeSearchPattern(searchText) + "))";

            deSearch.PropertiesToLoad.Add(LdapCoreAttributes.GroupNameIdentifier);
            deSearch.PageSize = LdapCoreAttributes.PageSize;

            SearchResultCollection deResults = deSearch.FindAll();
            if (deResults != null)
            {
                // 各検索結果をリストに格納
                for (int i = 0; i < deResults.Count; i++)
                {
                    SearchResult deResult = (SearchResult)deResults[i];
                    LdapGroup group = new LdapGroup();
                    group.Name = GetPropertyValue(deResult, LdapCoreAttributes.GroupNameIdentifier);
                    groups.Add(group);
                }
            }
            else
            {
                throw new Exception("検索件数が0です。該当するグループ名は存在しません: " + searchText);
            }

            return groups;
        }

        #endregion

        #region Ldapサーバー関連処理

        /// <summary>
        /// Ldapサーバーのエントリを作成
        /// </summary>
        internal LdapContactConfiguration GetContactConfiguration()
        {
            // Reads the LdapContactSync settings and opens a bound connection; returns null when
            // the root LdapConfig element is missing, and throws InvalidOperationException for
            // missing required settings.
            LdapConnectionConfig connection = LdapConnectionConfig.Get();

            XmlDocument doc = new XmlDocument();
            doc.Load(LdapConfigPath);
            XmlNode ldapNode = doc.SelectSingleNode("LdapConfig");
            if (ldapNode == null)
            {
                return null;
            }

            LdapContactConfiguration ldapConfig = new LdapContactConfiguration();

            // 連絡先同期機能設定
            XmlNode contactsNode = ldapNode.SelectSingleNode("LdapContactSync");
            if (contactsNode.Attributes["EnableSyncContacts"] != null)
            {
                try
                {
                    // A present but unparsable EnableSyncContacts value, such as "yes", enables
                    // syncing rather than failing.
                    ldapConfig.EnableSyncContacts = bool.Parse(contactsNode.Attributes["EnableSyncContacts"].Value);
                }
                catch
                {
                    ldapConfig.EnableSyncContacts = true;
                }
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「EnableSyncContacts」の項目ないしは値が空欄になっております。ldapconfig.xml中のLdapContactSync属性を確認してください。");
            }

            // Only UserAttribute children are read; each Value becomes a format template for
            // UpdateContact, with @ID, @UserName and @EmailAddress mapped to arguments 0, 1 and 2.
            foreach (XmlNode node in contactsNode.ChildNodes)
            {
                if (node.Name == "UserAttribute")
                {
                    if (node.Attributes["Name"] == null ||
                        node.Attributes["Value"] == null)
                    {
                        throw new InvalidOperationException("LdapContactSync属性で「Name」ないしは「Value」の項目が存在しません。UserAttribute属性を確認してください。");
                    }

                    string value = node.Attributes["Value"].Value;
                    value = value.Replace("@ID", "{0}");
                    value = value.Replace("@UserName", "{1}");
                    value = value.Replace("@EmailAddress", "{2}");

                    // The first value for a name is stored as a string; a repeat turns it into a
                    // List of strings. E.g. two "mail" nodes with "@EmailAddress" and "x@ID" give
                    // ["{2}", "x{0}"].
                    if (!ldapConfig.Attributes.ContainsKey(node.Attributes["Name"].Value))
                    {
                        ldapConfig.Attributes.Add(node.Attributes["Name"].Value, value);
                    }
                    else
                    {
                        // The as cast yields null only on the second occurrence, when the stored
                        // value is still a string; later repeats find the existing list and append
                        // to it.
                        List<String> values = ldapConfig.Attributes[node.Attributes["Name"].Value] as List<String>;
                        if (values == null)
                        {
                            values = new List<string>();
                            values.Add((string)ldapConfig.Attributes[node.Attributes["Name"].Value]);
                        }
                        values.Add(value);
                        ldapConfig.Attributes[node.Attributes["Name"].Value] = values;
                    }
                }
            }

            // 接続情報を取得
            if (contactsNode.Attributes["ObjectClass"] != null)
            {
                ldapConfig.ObjectClass = contactsNode.Attributes["ObjectClass"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「ObjectClass」の項目ないしは値が空欄になっております。ldapconfig.xml中のLdapContactSync属性を確認してください。");
            }

            if (contactsNode.Attributes["CommonName"] != null)
            {
                ldapConfig.CommonName = contactsNode.Attributes["CommonName"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「CommonName」の項目ないしは値が空欄になっております。ldapconfig.xml中のLdapContactSync属性を確認してください。");
            }

            if (contactsNode.Attributes["BaseDN"] != null)
            {
                ldapConfig.BaseDN = contactsNode.Attributes["BaseDN"].Value;
            }
            else
            {
                throw new InvalidOperationException("Ldap属性で「BaseDN」の項目ないしは値が空欄になっております。ldapconfig.xml中のLdapContactSync属性を確認してください。");
            }

            // Host and port come from the configured server URI; when Uri reports -1 for the port,
            // 389 is used.
            Uri uri = new Uri(connection.Server);
            LdapDirectoryIdentifier identifier = new LdapDirectoryIdentifier(uri.Host,
                                                                             uri.Port == -1 ? 389 : uri.Port);
            ldapConfig.Connection = new LdapConnection(identifier,
                                                       new NetworkCredential(connection.UserDN, connection.Password,
                                                                             connection.Domain),
                                                       AuthType.Negotiate);
            // The zero timeout applies only to the Bind call; after binding, protocol version 3
            // and a 15-second timeout apply to later requests.
            ldapConfig.Connection.Timeout = new TimeSpan(0);
            ldapConfig.Connection.Bind();

            ldapConfig.Connection.SessionOptions.ProtocolVersion = 3;
            ldapConfig.Connection.Timeout = TimeSpan.FromSeconds(15);

            // The returned configuration owns a connection that is already bound; callers send
            // their requests over it.
            return ldapConfig;
        }

        /// <summary>
        /// 名前とメールアドレスを更新します。
        /// </summary>
        /// <param name="id">[必須]ユーザーID</param>
        /// <param name="name">名前</param>
        /// <param name="emailAddress">メールアドレス</param>
        public void UpdateContact(int id, string name, string emailAddress)
        {
            // A new configuration, and so a new bound connection, is made on each call, even when
            // syncing is disabled.
            LdapContactConfiguration config = GetContactConfiguration();

            // The DN is CommonName=template,BaseDN formatted with id only, e.g. CommonName "cn",
            // template "u{0}", BaseDN "ou=c" and id 5 give "cn=u5,ou=c"; the CommonName template
            // may therefore only use {0}.
            string distinguishedNameToUpdate = string.Format(
                config.CommonName + "=" + config.Attributes[config.CommonName] + "," + config.BaseDN,
                id);

            if (!config.EnableSyncContacts)
            {
                return;
            }

            // A base-scope search of the exact DN works as an existence check: if the entry is
            // missing, SendRequest throws DirectoryOperationException and the add branch runs.
            SearchRequest searchRequest = new SearchRequest(distinguishedNameToUpdate, "objectClass=*",
                                                            System.DirectoryServices.Protocols.SearchScope.Base);
            try
            {
                SearchResponse response = (SearchResponse)config.Connection.SendRequest(searchRequest);

                // 登録or更新処理 -----------------

                // UpdateRequestを生成
                List<DirectoryAttributeModification> attributesToReplace =
                    new List<DirectoryAttributeModification>();
                foreach (string key in config.Attributes.Keys)
                {
                    // The naming attribute and any "dn" key are not replaced, since they identify
                    // the entry rather than describe it; every other configured attribute is
                    // overwritten.
                    if (key != config.CommonName && key != "dn")
                    {
                        DirectoryAttributeModification modification = new DirectoryAttributeModification();
                        modification.Operation = DirectoryAttributeOperation.Replace;
                        modification.Name = key;
                        if (config.Attributes[key] is string)
                        {
                            // Each template is filled with id, name and emailAddress in that
                            // order, e.g. "{1} <{2}>" with name "n" and email "e" gives "n <e>".
                            modification.Add(string.Format((string)config.Attributes[key], id, name, emailAddress));
                        }
                        else
                        {
                            // multi-value
                            foreach (string value in (List<String>)config.Attributes[key])
                            {
                                modification.Add(string.Format(value, id, name, emailAddress));
                            }
                        }
                        attributesToReplace.Add(modification);
                    }
                }

                ModifyRequest modifyRequest = new ModifyRequest(distinguishedNameToUpdate,
                                                                attributesToReplace.ToArray());

                // The catch below also receives a DirectoryOperationException raised by this
                // modify, which likewise leads to an add attempt.
                config.Connection.SendRequest(modifyRequest);
            }
            catch (DirectoryOperationException)
            {
                // 該当ユーザーが存在しない場合は、新規にLDAPに情報を登録
                AddRequest request = new AddRequest(distinguishedNameToUpdate, config.ObjectClass);

                // Unlike the replace path, the add includes the naming attribute and any "dn" key,
                // and gives each value of a multi-valued setting its own DirectoryAttribute.
                foreach (string key in config.Attributes.Keys)
                {
                    if (config.Attributes[key] is string)
                    {
                        request.Attributes.Add(
                            new DirectoryAttribute(key,
                                                   string.Format((string)config.Attributes[key], id, name,
                                                                  emailAddress)));
                    }
                    else
                    {
                        // multi-value
                        foreach (string value in (List<String>)config.Attributes[key])
                        {
                            request.Attributes.Add(
                                new DirectoryAttribute(key,
                                                       string.Format(value, id, name,
                                                                      emailAddress)));
                        }
                    }
                }

                config.Connection.SendRequest(request);
            }
        }

        /// <summary>
        /// ユーザーをLDAPから削除します。
        /// </summary>
        /// <param name="id">[必須]ユーザーID</param>
        public void DeleteContact(int id)
        {
            // Builds the same DN as UpdateContact, so the CommonName template and id must match
            // those used when the entry was created.
            LdapContactConfiguration config = GetContactConfiguration();

            // 作成ユーザー名を取得するDN作成
            string distinguishedNameToDelete = string.Format(
                config.CommonName + "=" + config.Attributes[config.CommonName] + "," + config.BaseDN,
                id);

            // ユーザー削除
            if (!config.EnableSyncContacts)
            {
                return;
            }

            try
            {
                DeleteRequest deleteRequest = new DeleteRequest(distinguishedNameToDelete);

                // DirectoryOperationException, such as when the entry is missing, is swallowed, so
                // deleting an absent contact completes without error.
                config.Connection.SendRequest(deleteRequest);
            }
            catch (DirectoryOperationException)
            {
            }
        }

        /// <summary>
        /// SearchResult 内の情報から指定したプロパティの文字列を取り出します。
        /// </summary>
        /// <param name="key">プロパティ名称</param>
        internal string GetPropertyValue(SearchResult result, string key)
        {
            // Returns the first value as text, or null when the attribute was not returned or has
            // no values; further values are ignored.
            if (result.Properties[key] == null || result.Properties[key].Count <= 0)
            {
                return null;
            }
            return result.Properties[key][0].ToString();
        }

        /// <summary>
        /// アカウント状態確認。無効の場合は false を返します。
        /// </summary>
        internal bool IsEnabledAccount(SearchResult result)
        {
            // Entries without userAccountControl count as enabled, so directories that lack this
            // attribute have no results filtered out.
            if (GetPropertyValue(result, "userAccountControl") == null)
            {
                return true;
            }
            // A non-numeric value makes Convert.ToInt32 throw FormatException, which propagates to
            // the search method.
            var userAccountControl = Convert.ToInt32(GetPropertyValue(result, "userAccountControl"));
            switch (userAccountControl)
            {
                // Only these exact values return false; the value is compared whole, not tested
                // bit by bit, so any other combination counts as enabled.
                case 514:
                case 546:
                case 66050:
                case 66066:
                case 66082:
                case 131586:
                case 1049090:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// LDAP 検索フィルタに埋め込む検索パターンをエスケープします。ワイルドカード (*) はそのまま残します。
        /// </summary>
        private static string EscapeSearchPattern(string value)
        {
            // Splitting on '*' and escaping each piece keeps user wildcards while neutralising
            // other filter characters, e.g. "a*b)" becomes "a*b\29"; null or empty input is
            // returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string[] parts = value.Split('*');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = EscapeFilterValue(parts[i]);
            }
            return string.Join("*", parts);
        }

        /// <summary>
        /// LDAP 検索フィルタに埋め込む値をエスケープします。
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Null or empty input is returned as is; every other input is copied character by
            // character.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                // Each special filter character becomes a backslash plus its two-digit hex code,
                // as the LDAP filter string syntax requires, e.g. "a(b*" becomes "a\28b\2a"; all
                // other characters pass through unchanged.
                switch (c)
                {
                    case '\\':
                        sb.Append("\\5c");
                        break;
                    case '*':
                        sb.Append("\\2a");
                        break;
                    case '(':
                        sb.Append("\\28");
                        break;
                    case ')':
                        sb.Append("\\29");
                        break;
                    case '\0':
                        sb.Append("\\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
