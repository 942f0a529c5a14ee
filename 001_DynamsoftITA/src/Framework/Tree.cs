/*
 * Builds the HTML for a collapsible tree from a flat list of TreeNode objects that refer to their
 * parents by id. RenderTree first prefixes the image paths with the page path and records each
 * node's list position under its ParentId. RenderNode then walks the tree depth-first from the
 * root id "-1", using GetChildNodes to find children and GetBrotherString to track, per level,
 * whether an ancestor still has later siblings; that flag decides between a vertical line and a
 * blank in the indent. Each node's opening markup is written only after its children are rendered,
 * because whether it has children decides its icons and attributes.
 */
using System;
using System.Text;
using System.Collections;


namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Tree class used to generate a HTML tree.
    /// </summary>
    public class Tree
    {
        /// <summary>
        /// the page path which includes Tree class, used to the relative url to the images.
        /// </summary>
        public string PagePath
        {
            get
            {
                return this.m_strPagePath;
            }
            set
            {
                this.m_strPagePath = value;
            }
        }
       
        /// <summary>
        /// Set by the constructor; the two shorter constructors pass 0.
        /// </summary>
        private int m_iExpandLevel;
        /// <summary>
        /// Level depth of the auto-expanded tree nodes.
        /// </summary>
        public int ExpandLevel
        {
            get
            {
                return this.m_iExpandLevel;
            }
        }

        /// <summary>
        /// A flat list of TreeNode objects; siblings appear in the output in the same order as in
        /// this list.
        /// </summary>
        private ArrayList m_objNodeCollection;
        /// <summary>
        /// Tree Node collection include all nodes expanded.
        /// </summary>
        public ArrayList NodeCollection
        {
            get
            {
                return this.m_objNodeCollection;
            }
        }

        /// <summary>
        /// Is an empty string when the one-argument constructor is used.
        /// </summary>
        private string m_strSelectedNodeId;
        /// <summary>
        /// Node to be Selected, just used for expanding the Tree.
        /// </summary>
        public string SelectedNodeId
        {
            get
            {
                return this.m_strSelectedNodeId;
            }
        }


        /// <summary>
        /// Tree constructor, just used for perform the tree expanding.
        /// </summary>
        /// <param name="nodeCollection">Tree Node collection include all nodes expanded</param>
        public Tree(ArrayList nodeCollection)
            : this(nodeCollection, "", 0)
        { }

        /// <summary>
        /// Tree constructor, just used for perform the tree expanding.
        /// </summary>
        /// <param name="nodeCollection">Tree Node collection include all nodes expanded</param>
        /// <param name="strSelectedNodeId">Node to be Selected, just used for expanding the Tree</param>
        public Tree(ArrayList nodeCollection, string strSelectedNodeId)
            : this(nodeCollection, strSelectedNodeId, 0)
        { }

        /// <summary>
        /// Relative image paths; RenderTree prepends the page path to each of these fields before
        /// any markup is built.
        /// </summary>
        private string IMG_I_PATH = "images/tree/I.png";
        private string IMG_L_PATH = "images/tree/L.png";
        private string IMG_BLANK_PATH = "images/tree/blank.png";
        private string IMG_FILE_PATH = "images/tree/file.gif";

        private string IMG_LPLUS_PATH = "images/tree/Lplus.png";
        private string IMG_LMINUS_PATH = "images/tree/Lminus.png";

        private string IMG_FOLDER_PATH = "images/tree/foldericon.gif";
        private string IMG_OPENFOLDER_PATH = "images/tree/openfoldericon.gif";
        /// <summary>
        /// Backing field for PagePath. RenderTree overwrites it with its argument, passes it to the
        /// client toggle and ChickTreeNode calls, and prepends it to url targets.
        /// </summary>
        private string m_strPagePath = ""; 
        /// <summary>
        /// Tree constructor, just used for perform the tree expanding.
        /// </summary>
        /// <param name="nodeCollection">Tree Node collection include all nodes expanded</param>
        /// <param name="strSelectedNodeId">Node to be Selected, just used for expanding the Tree</param>
        /// <param name="expandLevel">Level depth of the auto-expanded tree nodes</param>
        public Tree(ArrayList nodeCollection, string strSelectedNodeId, int expandLevel)
        {
            // The list is held by reference, so changes the caller makes to it before RenderTree
            // runs are seen by the render.
            m_objNodeCollection = nodeCollection;
            m_iExpandLevel = expandLevel;
            m_strSelectedNodeId = strSelectedNodeId;
        }

        /// <summary>
        /// renderTree used to generate a HTML tree from the data in this Tree class.
        /// </summary>
        /// <returns>the html representation of tree.</returns>
        public string RenderTree(string strPagePath)
        {
            // Prepends the page path to each image field; for example, "../" turns
            // "images/tree/L.png" into "../images/tree/L.png".
            m_strPagePath = strPagePath;
            IMG_I_PATH = m_strPagePath + this.IMG_I_PATH;
            IMG_L_PATH = m_strPagePath + this.IMG_L_PATH;
            IMG_BLANK_PATH = m_strPagePath + this.IMG_BLANK_PATH;
            IMG_FILE_PATH = m_strPagePath + this.IMG_FILE_PATH;
            IMG_LPLUS_PATH = m_strPagePath + this.IMG_LPLUS_PATH;
            IMG_LMINUS_PATH = m_strPagePath + this.IMG_LMINUS_PATH;
            IMG_FOLDER_PATH = m_strPagePath + this.IMG_FOLDER_PATH;
            IMG_OPENFOLDER_PATH = m_strPagePath + this.IMG_OPENFOLDER_PATH;


            // Rebuilt on each call. It maps each ParentId to a comma-separated list of positions
            // in NodeCollection; for nodes [A parent -1, B parent A, C parent -1] it holds "-1" →
            // "0,2" and A → "1".
            hashTreeChild = new Hashtable();
            //build hashtables for fast locate
            for(int i = 0; i < NodeCollection.Count ; i ++)
            {
                TreeNode node = (TreeNode)NodeCollection[i];
                if(hashTreeChild.Contains(node.ParentId))
                {
                    StringBuilder strChilds = hashTreeChild[node.ParentId] as StringBuilder;
                    strChilds.Append("," + i.ToString());
                    hashTreeChild[node.ParentId] = strChilds;
                }
                else
                {
                    StringBuilder strChilds = new StringBuilder(i.ToString());
                    hashTreeChild.Add(node.ParentId,strChilds);
                }
            }

            //render tree
            StringBuilder sb = new StringBuilder();
            bool hasChild = false;
            // Rendering starts at level 0 from parent id "-1", so only nodes whose ParentId
            // matches "-1" become roots. A node is output only if a chain of parents leads up to
            // such a root.
            RenderNode("-1",0,"",out hasChild,ref sb);
            // When there is no root node, the partial buffer is discarded and an empty string is
            // returned.
            if(!(hasChild))
            { 
               return string.Empty;
            }
            return sb.ToString();
        }

        //get childs of a node
        private ArrayList GetChildNodes(string parentNodeId)
        {
            // Returns null, not an empty list, when the id has no children; RenderNode checks for
            // null.
            ArrayList alNodes=null;
            if(hashTreeChild.Contains(parentNodeId))
            {
                StringBuilder strSB = (StringBuilder)hashTreeChild[parentNodeId];
                string strChildIndex =strSB.ToString();
                string[] arrChildIndex = strChildIndex.Split(',');
                alNodes = new ArrayList();
                for ( int i = 0; i < arrChildIndex.Length; i ++)
                {
                    // Each stored position is parsed back to an index into m_objNodeCollection, so
                    // finding a node's children needs no scan of the whole list.
                    int index = int.Parse(arrChildIndex[i]);
                    alNodes.Add(m_objNodeCollection[index]);
                }
            }
            return alNodes;
        }
        
        /// <summary>
        /// make the html for each node
        /// </summary>
        /// <param name="parentNodeId"></param>
        /// <param name="iTreeLevel"></param>
        /// <param name="strBrother"></param>
        /// <returns></returns>
        private void RenderNode(   string parentNodeId,   int iTreeLevel, 
                                                string strBrother,   out bool hasChild, ref StringBuilder treeHTML)
        {
            // Becomes true only if this call renders at least one child. It is copied to the out
            // parameter at the end, so the caller learns whether parentNodeId has children.
            bool blnHasChild = false;
            
            ArrayList alChildNodes = GetChildNodes(parentNodeId); 
            if (alChildNodes != null)
            {
                for (int i = 0; i < alChildNodes.Count; i++)
                {
                    TreeNode childNode = (TreeNode)alChildNodes[i];
                    bool hasNextBrother = false;
                    // The last child gets flag 0, so rows beneath it draw blanks instead of a
                    // vertical line at this level.
                    if (i < alChildNodes.Count - 1)
                    {
                        hasNextBrother = true;
                    }
                    else
                    {
                        hasNextBrother = false;
                    }
                    // strBrother is reassigned for each sibling. GetBrotherString keeps only the
                    // first iTreeLevel flags, so the previous sibling's flag at this level is
                    // replaced rather than added to.
                    strBrother = GetBrotherString(iTreeLevel, strBrother, hasNextBrother);
                    // A marker holding the child id reserves the node's place in the buffer. The
                    // opening markup can only be built after the recursive call below reports
                    // whether the child has children; Replace then swaps it in.
                    string strChildTemplacate = @"@#$#@#$%^&*()~_+" + childNode.Id + @"@#$#@#$%^&*()~_+";
                    treeHTML.Append(strChildTemplacate);

                    //render the node html
                    int currentTreeLevel = iTreeLevel;
                    bool isCurrentNodeHasChild = false;
                    // Appends all descendants after the marker. Because the child's level is above
                    // 0, the call also appends the </div> that closes this child's n{id}c
                    // container, which sbTemp opens below.
                    RenderNode(childNode.Id, iTreeLevel + 1, strBrother, out isCurrentNodeHasChild, ref treeHTML);

                    StringBuilder sbTemp = new StringBuilder();

                    bool isCurrentNodeOpen = childNode.IsOpen;
                    //node beginning
                    sbTemp.AppendFormat(
                        @" <div id=""n{0}"" class=""treeI"" hasChild=""{1}"" open=""{2}""> ",
                         childNode.Id,
                         (isCurrentNodeHasChild == true ? 1 : 0),
                         (isCurrentNodeOpen == true ? 1 : 0));
                    //node indent
                    string strBrotherString = strBrother;
                    string[] arrBrothers = strBrotherString.Split(',');
                    for (int j = 0; j < currentTreeLevel; j++)
                    {
                        if (arrBrothers[j] == "1")
                        {
                            sbTemp.AppendFormat(@"<img class=""icon"" src=""{0}"" /> ", IMG_I_PATH);
                        }
                        else
                        {
                            sbTemp.AppendFormat(@"<img class=""icon"" src=""{0}"" /> ", IMG_BLANK_PATH);
                        }
                    }
                    //node plus or minus  and file or folder
                    if (isCurrentNodeHasChild)
                    {
                        sbTemp.AppendFormat(
                            "\t<img id=\"n{0}i0\" class=\"icon\" src=\"{1}\" onclick=\"toggle(this,'{2}');\" />\t ",
                            childNode.Id,
                            (isCurrentNodeOpen == true ? IMG_LMINUS_PATH : IMG_LPLUS_PATH),
                             m_strPagePath);
                    }
                    else
                    {
                        sbTemp.AppendFormat("\t<img id=\"n{0}i0\" class=\"icon\" src=\"{1}\" />\t ",
                            childNode.Id,
                            IMG_L_PATH);
                    }
                    // A childless node with IsAlwaysFolder still gets the folder icon and the
                    // double-click toggle; other leaves get the file icon.
                    if (childNode.IsAlwaysFolder || isCurrentNodeHasChild)
                    {
                        sbTemp.AppendFormat(
                            "\t<img id=\"n{0}i1\" class=\"icon\" src=\"{1}\" ondblclick=\"toggle(this,'{2}');\" />\t ",
                            childNode.Id, 
                            (isCurrentNodeOpen == true ? IMG_OPENFOLDER_PATH : IMG_FOLDER_PATH),
                            m_strPagePath);
                    }
                    else
                    {
                        sbTemp.AppendFormat("\t<img id=\"n{0}i1\" class=\"icon\" src=\"{1}\" />\t ",
                            childNode.Id, IMG_FILE_PATH);
                    }
                    //node text and action
                    // for example: <a id="javascript" href="#" nodeid="03" nodetype="1" nodevalue1="2" nodevalue2=""></a>

                    if (childNode.EventType == enumTreeEventType.JsEvent && childNode.EventArgv != null)
                    {
                        // JsEvent branch: EventArgv is placed in a javascript: href. In this
                        // branch and the ones below, the node text passes through
                        // UrlHelper.HtmlEncode for title and content, while EventArgv, Target and
                        // CssClass are inserted as given.
                        sbTemp.AppendFormat(
                            "\t\t<a id=\"n{0}l\" class=\"{1}\" href=\"{2}\"  nodeid=\"-1\" nodetype=\"-1\" nodevalue1=\"\" title=\"{3}\" nodevalue2=\"\">{3}</a>\t ",
                            childNode.Id, childNode.CssClass, "javascript:" + childNode.EventArgv, UrlHelper.HtmlEncode(childNode.Text));

                    }
                    else if (childNode.EventType == enumTreeEventType.url && childNode.EventArgv != null)
                    {
                        // url branch: the href is the page path plus EventArgv, so "../" and
                        // "Issue.aspx?id=3" give "../Issue.aspx?id=3", opened in Target.
                        sbTemp.AppendFormat(
                            "\t\t<a id=\"n{0}l\" class=\"{1}\" href=\"{2}\" target=\"{3}\"  nodeid=\"-1\" nodetype=\"-1\" nodevalue1=\"\" title=\"{4}\" nodevalue2=\"\">{4}</a>\t ",
                            childNode.Id, childNode.CssClass, m_strPagePath + childNode.EventArgv,
                            childNode.Target, UrlHelper.HtmlEncode(childNode.Text));

                    }
                    else if (childNode.EventType == enumTreeEventType.JsEventAndUrl && childNode.EventArgv != null)
                    {
                        // JsEventAndUrl branch: a click calls the client ChickTreeNode function
                        // with the prefixed URL, Target and page path, while href stays "#".
                        sbTemp.AppendFormat(
                            "\t\t<a id=\"n{0}l\" class=\"{1}\" onclick=\"javascript:ChickTreeNode(this, '{2}', '{3}', '{4}');\" href=\"#\" nodeid=\"-1\" nodetype=\"-1\" title=\"{5}\" nodevalue1=\"\" nodevalue2=\"\">{5}</a>\t ",
                            childNode.Id, childNode.CssClass, m_strPagePath + childNode.EventArgv, childNode.Target, m_strPagePath,
                            UrlHelper.HtmlEncode(childNode.Text));

                    }
                    else
                    {
                        // Reached for any other EventType and whenever EventArgv is null; the link
                        // then does nothing when clicked.
                        sbTemp.AppendFormat("\t\t<a id=\"n{0}l\" class=\"{1}\" href=\"{2}\"  nodeid=\"-1\" nodetype=\"-1\" title=\"{3}\" nodevalue1=\"\" nodevalue2=\"\">{3}</a>\t ",
                            childNode.Id, childNode.CssClass, "javascript:void(0)", UrlHelper.HtmlEncode(childNode.Text));
                    }
                    //node children body
                    sbTemp.AppendFormat("\t\t<div style=\"display:{0};\" id=\"n{1}c\" class=\"treeI\">\t ",
                        (isCurrentNodeOpen == true ? "block" : "none"),
                        childNode.Id);
                    // Replaces the marker with the finished opening markup, which ends with the
                    // open n{id}c container that the children already follow. Replace changes
                    // every occurrence of the marker, so this depends on node ids being distinct.
                    treeHTML = treeHTML.Replace(strChildTemplacate, sbTemp.ToString());
                    // Closes the node's outer n{id} div opened in sbTemp.
                    treeHTML.Append(@"   </div>");  
                    blnHasChild = true;
                }
            }
            // At level 0 there is no enclosing container to close. At deeper levels this closes
            // the parent's n{id}c div, even when the parent had no children.
            if (iTreeLevel != 0)
            {
                treeHTML.Append(@"   </div>");  
            }
            if (blnHasChild)
            {
                hasChild = true;
            }
            else
            {
                hasChild = false;
            }
        }

        //get brother relation at current level
        private string GetBrotherString(int iTreeLevel, string strBrother, bool hasNextBrother)
        {
            // Builds iTreeLevel + 1 comma-separated flags: entries 0 to iTreeLevel-1 are copied
            // from strBrother, and entry iTreeLevel is 1 when another sibling follows. For
            // example, level 1, "1" and no next sibling give "1,0"; at level 0, the empty input
            // gives just "1" or "0". strBrother must already hold at least iTreeLevel entries,
            // which the recursion supplies.
            string strBrotherString = strBrother;
            string[] arrBrothers = strBrotherString.Split(',');
            StringBuilder sbTemp = new StringBuilder();
            for (int i = 0; i < iTreeLevel + 1; i++)
            {
               if (i != 0)
               {
                   sbTemp.Append(",");
               }
               if (i == iTreeLevel)
               {
                    if (hasNextBrother)
                    {
                        sbTemp.Append("1"); 
                    }
                    else
                    {
                        sbTemp.Append("0"); 
                    }
                     
               }
               else
               {
                   sbTemp.Append(arrBrothers[i]);
               }
            }

            return sbTemp.ToString();
        }

        /// <summary>
        /// Built by RenderTree and read by GetChildNodes; it is null until RenderTree runs.
        /// </summary>
        private Hashtable hashTreeChild;
    }
}
