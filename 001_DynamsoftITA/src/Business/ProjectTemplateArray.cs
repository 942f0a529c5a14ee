/*
 * Holds ProjectTemplate objects in the List and Count it inherits from CBase. Add refuses null,
 * and Get casts each stored entry back to ProjectTemplate.
 */
using System;
using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// A strongly-typed collection of <see cref="ProjectTemplate"/> objects.
	/// </summary>
	public class ProjectTemplateArray : CBase
    {
        public ProjectTemplateArray()
        {
        }

        public void Add(ProjectTemplate objProjectTemplate)
        {
            if (objProjectTemplate == null)
            {
                throw new ArgumentNullException("objProjectTemplate", "'objProjectTemplate' argument cannot be null.");
            }
            List.Add(objProjectTemplate);
        }
           
        public ProjectTemplate Get(int index)
        {
            return (ProjectTemplate)List[index];
        }
        /// <summary>
        /// Writes only when index lies between 0 and Count-1. An index outside that range changes
        /// nothing and raises no error.
        /// </summary>
        public void Set(int index, ProjectTemplate objProjectTemplate)
        {
            if (index >= 0 && index < Count)
            {
                List[index] = objProjectTemplate;
            }
        }
    }

}
