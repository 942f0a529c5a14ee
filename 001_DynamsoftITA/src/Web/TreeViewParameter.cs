/*
 * Holds the values that pick out a tree and a node within it. These are the tree type, a project
 * or template id with a flag saying which one it is, a management node type, and ids for issue
 * type, field, transition, transition field and state. The object only carries these values and
 * does no lookup or id building of its own. There are two kinds of constructor. The three-argument
 * one sets the tree type to ProjectOrTemplate and records the selected node id. The others set the
 * node type and ids, leaving the tree type at its default and SelectNodeId null.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// TreeViewParameter 的摘要说明。
    /// </summary>
    public class TreeViewParameter
    {
        /// <summary>
        /// Set to ProjectOrTemplate only by the constructor that takes a selected node id; every
        /// other constructor leaves the enum's default value.
        /// </summary>
        private EnumTreeType m_enumTreeType;
        /// <summary>
        /// Filled only by that same constructor or through SelectNodeId.
        /// </summary>
        private string m_strSelectNodeId;
        /// <summary>
        /// Set by every constructor except the one that takes a selected node id.
        /// </summary>
        private EnumTreeManageNodeType m_enumTreeManageNodeType;
        /// <summary>
        /// Holds either a project id or a template id; m_isTemplate tells which one.
        /// </summary>
        private int m_iProjectOrTemplateId;
        private bool m_isTemplate;
        private int m_iIssueTypeId;
        /// <summary>
        /// Among the forwarding overloads, the field id and the transition ids exclude each other.
        /// The five-argument overload passes 0 for both transition ids, and the six-argument one
        /// passes 0 for the field id.
        /// </summary>
        private int m_iFieldId;
        private int m_iTransitionId;
        private int m_iTransitionFieldId;
        /// <summary>
        /// Set only by the eight-argument constructor; every other path leaves it at 0.
        /// </summary>
        private int m_iStateId;

        public EnumTreeManageNodeType TreeManageNodeType
        {
            get { return m_enumTreeManageNodeType; }
            set { m_enumTreeManageNodeType = value; }
        }

        
        public EnumTreeType TreeType
        {
            get { return m_enumTreeType; }
            set { m_enumTreeType = value; }
        }
        /// <summary>
        /// 项目或者模板ID
        /// </summary>
        public int ProjectOrTemplateId
        {
            get { return m_iProjectOrTemplateId; }
            set { m_iProjectOrTemplateId = value; }
        }
        /// <summary>
        ///是否为模板
        /// </summary>	
        public bool IsTemplate
        {
            get { return m_isTemplate; }
            set { m_isTemplate = value; }
        }
        /// <summary>
        ///问题类型Id
        /// </summary>
        public int IssueTypeId
        {
            get { return m_iIssueTypeId; }
            set { m_iIssueTypeId = value; }
        }
        /// <summary>
        ///字段Id
        /// </summary>
        public int FieldId
        {
            get { return m_iFieldId; }
            set { m_iFieldId = value; }
        }
        /// <summary>
        ///事物Id
        /// </summary>
        public int TransitionId
        {
            get { return m_iTransitionId; }
            set { m_iTransitionId = value; }
        }
        /// <summary>
        ///状态Id
        /// </summary>
        public int StateId
        {
            get { return m_iStateId; }
            set { m_iStateId = value; }
        }
        /// <summary>
        /// 转换中的字段Id
        /// </summary>
        public int TransitionFieldId
        {
            get { return m_iTransitionFieldId; }
            set { m_iTransitionFieldId = value; }
        }
        /// <summary>
        /// 选中的Tree节点Id
        /// </summary>	
        public string SelectNodeId
        {
            get { return m_strSelectNodeId; }
            set { m_strSelectNodeId = value; }
        }

        #region 构造函数

        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数!!!!!
        /// </summary>		
        /// <param name="iProjectOrTemplateId"></param>
        /// <param name="strSelectNodeId"></param>
        public TreeViewParameter(int iProjectOrTemplateId, bool isTemplate, string strSelectNodeId)
        {
            // This constructor sets no node type and no issue, field, transition or state id, so
            // all of these stay at their defaults.
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_isTemplate = isTemplate;
            m_enumTreeType = EnumTreeType.ProjectOrTemplate;
            m_strSelectNodeId = strSelectNodeId;
        }


        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数!!!!!
        /// </summary>		
        /// <param name="enumTreeManageNodeType"></param>
        /// <param name="iProjectOrTemplateId"></param>
        /// <param name="isTemplate"></param>
        public TreeViewParameter(EnumTreeManageNodeType enumTreeManageNodeType, int iProjectOrTemplateId, bool isTemplate)
            : this(enumTreeManageNodeType, iProjectOrTemplateId, isTemplate, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数
        /// </summary>		
        /// <param name="enumTreeManageNodeType"></param>
        /// <param name="iProjectOrTemplateId"></param>
        /// <param name="isTemplate"></param>
        /// <param name="iIssueTypeId"></param>
        public TreeViewParameter(EnumTreeManageNodeType enumTreeManageNodeType, int iProjectOrTemplateId, bool isTemplate, int iIssueTypeId)
            : this(enumTreeManageNodeType, iProjectOrTemplateId, isTemplate, iIssueTypeId, 0, 0, 0)
        {
        }

        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数!!!!!
        /// </summary>		
        public TreeViewParameter(EnumTreeManageNodeType enumTreeManageNodeType, int iProjectOrTemplateId, bool isTemplate, int iIssueTypeId, int iFieldId)
            : this(enumTreeManageNodeType, iProjectOrTemplateId, isTemplate, iIssueTypeId, iFieldId, 0, 0)
        {
        }

        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数!!!!!
        /// </summary>		
        public TreeViewParameter(EnumTreeManageNodeType enumTreeManageNodeType, int iProjectOrTemplateId, bool isTemplate, int iIssueTypeId, int iTransitionId, int iTransitionFieldId)
            : this(enumTreeManageNodeType, iProjectOrTemplateId, isTemplate, iIssueTypeId, 0, iTransitionId, iTransitionFieldId)
        {
        }

        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数!!!!!
        /// </summary>		
        /// <param name="enumTreeManageNodeType"></param>
        /// <param name="iProjectOrTemplateId"></param>
        /// <param name="iIssueTypeId"></param>
        /// <param name="iFieldId"></param>
        /// <param name="iTransitionId"></param>
        /// <param name="iTransitionFieldId"></param>
        public TreeViewParameter(EnumTreeManageNodeType enumTreeManageNodeType, int iProjectOrTemplateId, bool isTemplate, int iIssueTypeId, int iFieldId, int iTransitionId, int iTransitionFieldId)
        {
            // Target of the shorter node-type overloads, which pass 0 for the ids they do not
            // take. It sets neither the tree type nor the selected node id, and it leaves the
            // state id at 0.
            m_enumTreeManageNodeType = enumTreeManageNodeType;
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_isTemplate = isTemplate;
            m_iIssueTypeId = iIssueTypeId;
            m_iFieldId = iFieldId;
            m_iTransitionId = iTransitionId;
            m_iTransitionFieldId = iTransitionFieldId;
        }


        /// <summary>
        /// 用于ProjectOrTemplateTree的构造函数!!!!!
        /// </summary>		
        /// <param name="enumTreeManageNodeType"></param>
        /// <param name="iProjectOrTemplateId"></param>
        /// <param name="isTemplate"></param>
        /// <param name="iIssueTypeId"></param>
        /// <param name="iFieldId"></param>
        /// <param name="iTransitionId"></param>
        /// <param name="iTransitionFieldId"></param>
        /// <param name="iStateId"></param>
        public TreeViewParameter(EnumTreeManageNodeType enumTreeManageNodeType, int iProjectOrTemplateId, bool isTemplate, int iIssueTypeId, int iFieldId, int iTransitionId, int iTransitionFieldId, int iStateId)
        {
            // Makes the same assignments as the seven-argument constructor plus the state id, but
            // does not chain to it, so a field added to one must be added to the other by hand.
            m_enumTreeManageNodeType = enumTreeManageNodeType;
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_isTemplate = isTemplate;
            m_iIssueTypeId = iIssueTypeId;
            m_iFieldId = iFieldId;
            m_iTransitionId = iTransitionId;
            m_iTransitionFieldId = iTransitionFieldId;
            m_iStateId = iStateId;
        }
        #endregion
    }
}
