using System;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Summary description for ProjectOrTemplateArray.
    /// </summary>
    public class ProjectOrTemplateArray:System.Collections.CollectionBase
    {
        public ProjectOrTemplateArray()
        {
        }

        ///<summary>
        /// Add a project or template object to the array
        ///</summary>
        ///
        public void Add(ProjectOrTemplate objProjectOrTemplate)
        {
            // Nulls are refused on Add, so the Get cast never meets a null from this path.
            if (null == objProjectOrTemplate)
            {
                throw new System.ArgumentNullException("objProjectOrTemplate", "'objProjectOrTemplate' argument cannot be null.");
            }

            List.Add( objProjectOrTemplate );
        }

        ///<summary>
        /// get value based on index
        ///</summary>
        ///
        public ProjectOrTemplate Get(int index)
        {
            return (ProjectOrTemplate)List[index];
        }

        ///<summary>
        /// Set object in the specified index.
        ///</summary>
        /// 
        public void Set(int index, ProjectOrTemplate objProjectOrTemplate)
        {
            // Out-of-range indexes do nothing instead of throwing; Set does not check for null.
            if (index >= 0 && index < Count)
            {
                List[index] = objProjectOrTemplate;
            }
        }

    }
}
