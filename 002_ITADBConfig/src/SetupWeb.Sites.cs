using System.DirectoryServices;

namespace ITADBConfig
{
    public partial class SetupWeb
    {
        /// <summary>
        /// Lists the IIS web sites of this machine as a 1-based Collection of publicFun.website:
        /// name is the site id used in "W3SVC/&lt;name&gt;/ROOT", comment its ServerComment.
        /// </summary>
        private Microsoft.VisualBasic.Collection getWebSite()
        {
            Microsoft.VisualBasic.Collection sites = new Microsoft.VisualBasic.Collection();
            DirectoryEntry w3svc = new DirectoryEntry("IIS://" + publicFun.GetComputerName() + "/W3SVC");

            foreach (DirectoryEntry child in w3svc.Children)
            {
                if (child.SchemaClassName == "IIsWebServer")
                {
                    publicFun.website site;
                    site.name = child.Name;
                    site.comment = System.Convert.ToString(child.Properties["ServerComment"].Value);
                    sites.Add(site);
                }
            }

            return sites;
        }
    }
}
