// Stand-in for SharePoint 2010's web controls (Microsoft.SharePoint.WebControls): plain ASP.NET
// controls that let the Lorlevo pages run. Not SharePoint.
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// Plain ASP.NET controls under SharePoint's names; SPDataSource builds a DataTable of a list's
    /// items on each select.
    /// </summary>
    public enum SPControlMode { Invalid, Display, Edit, New }
    public enum SPDataSourceMode { List }

    public class LayoutsPageBase : Page
    {
    }

    public class SPGridView : GridView
    {
    }

    // the script tag of a file under /_layouts/
    public class ScriptLink : Control
    {
        public string Name { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/javascript\" src=\"/_layouts/" + Name + "\"></script>");
        }
    }

    // one row per item of List, one column per field named by its display name
    public class SPDataSource : DataSourceControl
    {
        public SPList List { get; set; }
        public SPDataSourceMode DataSourceMode { get; set; }
        public bool IncludeHidden { get; set; }
        public SPViewScope Scope { get; set; }

        protected override DataSourceView GetView(string viewName)
        {
            return new SPDataSourceView(this, viewName);
        }

        class SPDataSourceView : DataSourceView
        {
            readonly SPDataSource m_oOwner;

            public SPDataSourceView(SPDataSource oOwner, string viewName) : base(oOwner, viewName)
            {
                m_oOwner = oOwner;
            }

            /// <summary>
            /// Ignores DataSourceMode, Scope and the select arguments, where SharePoint's control
            /// uses them to query the list.
            /// </summary>
            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                DataTable oTable = new DataTable();
                if (m_oOwner.List == null) return oTable.DefaultView;
                foreach (SPField oField in m_oOwner.List.Fields)
                    if (m_oOwner.IncludeHidden || !oField.Hidden) oTable.Columns.Add(oField.Title, typeof(object));
                foreach (SPListItem oItem in m_oOwner.List.Items)
                {
                    DataRow oRow = oTable.NewRow();
                    foreach (DataColumn oColumn in oTable.Columns) oRow[oColumn] = oItem[oColumn.ColumnName] ?? System.DBNull.Value;
                    oTable.Rows.Add(oRow);
                }
                return oTable.DefaultView;
            }
        }
    }
}
