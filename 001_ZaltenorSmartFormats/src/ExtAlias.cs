/*
 * Maps an extension alias to its real extension by looking it up in the "EAPairs" table of an
 * embedded XML resource. The resource is reloaded on each call. The first matching row wins, and
 * with no table or no match the input is returned unchanged.
 */
using System;
using System.Data;
using System.IO;

namespace Zaltenor.SmartFormats
{
    public class ExtAlias
    {
        public static string GetExt(string ext)
        {
            StringReader sreader = new StringReader(Properties.Resources.ExtAlias);
            DataSet ds = new DataSet();
            ds.ReadXml(sreader);
            DataTable d = ds.Tables["EAPairs"];           
            if (d != null)
            {
                // Single quotes are doubled so the value stays a literal in the Select filter, so
                // a'b becomes alias='a''b'.
                string alias = ext == null ? ext : ext.Replace("'", "''");
                DataRow[] rows = d.Select(string.Format("alias='{0}'", alias));
                if (rows.Length > 0)
                {
                    ext = rows[0]["ext"].ToString();
                }
            }
            return ext;
        }
    }
}
