// Stand-in for SharePoint 2010's lists, items, fields, views, folders and content types
// (Microsoft.SharePoint.dll): a plain in-memory model that lets the Lorlevo code run. Not SharePoint.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Keeps lists, items and fields as plain objects in memory: a list owns its items and its
    /// fields, and an item stores its values by field internal name. A new item joins its list,
    /// with the next counter ID, at its first Update. A folder or file item takes its URL from the
    /// folder it is added to.
    /// </summary>
    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101 }
    public enum SPFieldType { Counter, Text, Note, Number, DateTime, URL }
    public enum SPViewScope { Default, Recursive }
    public enum SPFileSystemObjectType { File, Folder }

    public class SPListCollection : List<SPList>
    {
        readonly SPWeb m_oWeb;

        internal SPListCollection(SPWeb oWeb)
        {
            m_oWeb = oWeb;
        }

        public SPList this[string strListName]
        {
            get
            {
                SPList oList = TryGetList(strListName);
                if (oList == null) throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + m_oWeb.ServerRelativeUrl + "'.");
                return oList;
            }
        }

        public SPList this[Guid uniqueID]
        {
            get
            {
                SPList oList = Find(l => l.ID == uniqueID);
                if (oList == null) throw new ArgumentException("List does not exist.");
                return oList;
            }
        }

        public SPList TryGetList(string listTitle)
        {
            return Find(l => l.Title.Equals(listTitle, StringComparison.OrdinalIgnoreCase));
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList oList = new SPList(m_oWeb, title, templateType == SPListTemplateType.DocumentLibrary ? title : "Lists/" + title);
            Add(oList);
            return oList.ID;
        }
    }

    public class SPList
    {
        internal readonly List<SPListItem> m_Items = new List<SPListItem>();
        internal int m_iLastId;

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public bool Hidden { get; set; }
        public bool OnQuickLaunch { get; set; }
        public SPWeb ParentWeb { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        public SPFolder RootFolder { get; private set; }
        public SPView DefaultView { get; private set; }

        internal SPList(SPWeb oWeb, string sTitle, string sUrl)
        {
            ID = Guid.NewGuid();
            ParentWeb = oWeb; Title = sTitle;
            RootFolder = new SPFolder(oWeb.Combine(sUrl), null);
            DefaultView = new SPView();
            Fields = new SPFieldCollection();
            Fields.Add("ID", SPFieldType.Counter, false);
            Fields.Add("Title", SPFieldType.Text, false);
        }

        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, m_Items); }
        }

        public SPListItemCollection Folders
        {
            get { return new SPListItemCollection(this, m_Items.FindAll(i => i.Folder != null)); }
        }

        public SPListItem GetItemById(int id)
        {
            SPListItem oItem = m_Items.Find(i => i.ID == id);
            if (oItem == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return oItem;
        }

        /// <summary>
        /// Does nothing here, unlike SharePoint, which writes the list's changed settings to its
        /// database.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPListItemCollection : List<SPListItem>
    {
        readonly SPList m_oList;

        internal SPListItemCollection(SPList oList, IEnumerable<SPListItem> aItems) : base(aItems)
        {
            m_oList = oList;
        }

        // a new item: it joins the list at its first Update
        public SPListItem Add()
        {
            return new SPListItem(m_oList, m_oList.RootFolder, null, "0x01");
        }

        // a file or folder in the folder folderUrl (server-relative; empty for the root folder); it joins the list at once
        public SPListItem Add(string folderUrl, SPFileSystemObjectType underlyingObjectType, string leafName)
        {
            SPFolder oParent = m_oList.RootFolder;
            if (!string.IsNullOrEmpty(folderUrl) && !folderUrl.Equals(oParent.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase))
                oParent = m_oList.m_Items.Find(i => i.Folder != null && i.Folder.ServerRelativeUrl.Equals(folderUrl, StringComparison.OrdinalIgnoreCase)).Folder;
            bool bFolder = underlyingObjectType == SPFileSystemObjectType.Folder;
            SPListItem oItem = new SPListItem(m_oList, oParent, leafName, bFolder ? "0x0120" : "0x0101");
            if (bFolder) oItem["Title"] = leafName;
            oItem.Update();
            return oItem;
        }

        public SPListItem this[Guid uniqueId]
        {
            get
            {
                SPListItem oItem = Find(i => i.UniqueId == uniqueId);
                if (oItem == null) throw new ArgumentException("Item does not exist.");
                return oItem;
            }
        }
    }

    public class SPListItem
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly SPFolder m_oParentFolder;
        string m_sName;

        public int ID { get; private set; }
        public Guid UniqueId { get; private set; }
        public SPList ParentList { get; private set; }
        public SPFile File { get; private set; }
        public SPFolder Folder { get; private set; }
        public SPContentTypeId ContentTypeId { get; set; }

        internal SPListItem(SPList oList, SPFolder oParentFolder, string sName, string sContentTypeId)
        {
            UniqueId = Guid.NewGuid();
            ParentList = oList; m_oParentFolder = oParentFolder; m_sName = sName;
            ContentTypeId = new SPContentTypeId(sContentTypeId);
            if (sContentTypeId == "0x0101") File = new SPFile(oParentFolder);
            if (sContentTypeId == "0x0120") Folder = new SPFolder(oParentFolder.ServerRelativeUrl + "/" + sName, this);
        }

        public SPWeb Web
        {
            get { return ParentList.ParentWeb; }
        }

        public SPFieldCollection Fields
        {
            get { return ParentList.Fields; }
        }

        public string Title
        {
            get { return this["Title"] as string; }
        }

        // the item's URL relative to its site, e.g. "Shared Documents/Set1/a.docx"
        public string Url
        {
            get { return (m_oParentFolder.ServerRelativeUrl + "/" + m_sName).Substring(Web.ServerRelativeUrl.TrimEnd('/').Length + 1); }
        }

        public object this[string fieldName]
        {
            get { return this[Fields[fieldName]]; }
            set { this[Fields[fieldName]] = value; }
        }

        public object this[Guid fieldId]
        {
            get { return this[Fields.Find(f => f.Id == fieldId)]; }
            set { this[Fields.Find(f => f.Id == fieldId)] = value; }
        }

        object this[SPField oField]
        {
            get
            {
                if (oField == null) throw new ArgumentException("Value does not fall within the expected range.");
                object oValue;
                m_Values.TryGetValue(oField.InternalName, out oValue);
                return oValue;
            }
            set
            {
                if (oField == null) throw new ArgumentException("Value does not fall within the expected range.");
                if ("".Equals(value)) value = null;
                else if (value != null)
                {
                    switch (oField.Type)
                    {
                        case SPFieldType.Number: value = Convert.ToDouble(value, CultureInfo.InvariantCulture); break;
                        case SPFieldType.DateTime: value = Convert.ToDateTime(value, CultureInfo.InvariantCulture); break;
                        // a server-relative URL reads back absolute
                        case SPFieldType.URL: value = value.ToString().StartsWith("/") ? new Uri(Web.Site.Url).GetLeftPart(UriPartial.Authority) + value : value.ToString(); break;
                        default: value = Convert.ToString(value, CultureInfo.InvariantCulture); break;
                    }
                }
                m_Values[oField.InternalName] = value;
            }
        }

        /// <summary>
        /// Only the first call does anything: it gives the item the next ID and adds it to its
        /// list. Values are kept as they are set, so unlike in SharePoint no later Update is needed
        /// to save them.
        /// </summary>
        public void Update()
        {
            if (ID == 0)
            {
                ID = ++ParentList.m_iLastId;
                m_Values["ID"] = ID;
                if (m_sName == null) m_sName = ID + "_.000";
                ParentList.m_Items.Add(this);
            }
        }

        /// <summary>
        /// The same as Update here; in SharePoint it saves without changing the Modified and Editor
        /// fields.
        /// </summary>
        public void SystemUpdate()
        {
            Update();
        }

        public void Delete()
        {
            ParentList.m_Items.Remove(this);
        }
    }

    public class SPFieldCollection : List<SPField>
    {
        // by display name or internal name
        public SPField this[string strDisplayName]
        {
            get
            {
                SPField oField = Find(f => f.Title == strDisplayName) ?? Find(f => f.InternalName == strDisplayName);
                if (oField == null) throw new ArgumentException("Value does not fall within the expected range.");
                return oField;
            }
        }

        public SPField GetFieldByInternalName(string strName)
        {
            SPField oField = Find(f => f.InternalName == strName);
            if (oField == null) throw new ArgumentException("Value does not fall within the expected range.");
            return oField;
        }

        public bool ContainsField(string fieldName)
        {
            return Exists(f => f.Title == fieldName || f.InternalName == fieldName);
        }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            SPField oField = type == SPFieldType.Text ? new SPFieldText() : new SPField();
            oField.Id = Guid.NewGuid();
            // The internal name equals the display name here, while SharePoint encodes characters
            // such as spaces (as _x0020_) in the internal name it returns.
            oField.Title = oField.InternalName = strDisplayName;
            oField.Type = type;
            oField.ReadOnlyField = type == SPFieldType.Counter;
            Add(oField);
            return strDisplayName;
        }
    }

    public class SPField
    {
        public Guid Id { get; internal set; }
        public string Title { get; set; }
        public string InternalName { get; internal set; }
        public SPFieldType Type { get; internal set; }
        public bool Hidden { get; set; }
        public bool ReadOnlyField { get; internal set; }

        public string GetFieldValueAsText(object value)
        {
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Does nothing here, unlike SharePoint, which saves the changed field definition.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPFieldText : SPField
    {
    }

    public class SPView
    {
        public SPView()
        {
            ViewFields = new SPViewFieldCollection();
        }

        public SPViewFieldCollection ViewFields { get; private set; }

        /// <summary>
        /// Does nothing here, unlike SharePoint, which saves the view's changed fields.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPViewFieldCollection : List<string>
    {
    }

    public class SPFolder
    {
        internal SPFolder(string sServerRelativeUrl, SPListItem oItem)
        {
            ServerRelativeUrl = sServerRelativeUrl; Item = oItem;
        }

        public string Name
        {
            get { return ServerRelativeUrl.Substring(ServerRelativeUrl.LastIndexOf('/') + 1); }
        }

        public string ServerRelativeUrl { get; private set; }

        // the folder's own list item; null for a list's root folder
        public SPListItem Item { get; private set; }
    }

    public class SPFile
    {
        internal SPFile(SPFolder oParentFolder)
        {
            ParentFolder = oParentFolder;
        }

        public SPFolder ParentFolder { get; private set; }
    }

    public class SPContentType
    {
        public SPContentType(SPContentTypeId contentTypeId, string name)
        {
            Id = contentTypeId; Name = name;
        }

        public string Name { get; private set; }
        public SPContentTypeId Id { get; private set; }
        public bool Hidden { get; set; }
    }

    /// <summary>
    /// Unlike SharePoint's struct, this class overrides no equality, so two ids built from the same
    /// string are unequal under == and Equals.
    /// </summary>
    public class SPContentTypeId
    {
        readonly string m_sId;

        public SPContentTypeId(string id)
        {
            m_sId = id;
        }

        public override string ToString()
        {
            return m_sId;
        }
    }

    public class SPContentTypeCollection : List<SPContentType>
    {
    }
}
