using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// A typed list of Project objects that rejects null entries on Add.
	/// </summary>
	public class ProjectArray : CBase
	{
		/// <summary>
		/// Constructor Method of ProjectArray
		/// </summary>
		public ProjectArray()
		{
		}

		/// <summary>
		/// Add a Project
		/// </summary>
		/// <param name="objProject">The Project Object</param>
		public void Add (Project objProject)
		{ 			
			if (objProject == null)
			{
				throw new ArgumentNullException("objProject", "'objProject' argument cannot be null.");
			}
			List.Add(objProject);
		}
		/// <summary>
		/// Get a Project
		/// </summary>
		/// <param name="index">the specify index</param>
		public Project Get(int index)
		{		
			return (Project)(this.List[index]);
		}
		/// <summary>
		/// Set a Project
		/// </summary>
		/// <param name="index">the specify index</param>
		/// <param name="objProject">The Project Object</param>
		public void Set(int index, Project objProject)
		{		
			// An out-of-range index is silently ignored rather than raising an error.
			if (index >= 0 && index < this.Count)
			{
				this.List[index] = objProject;
			}
		}
	}
}
