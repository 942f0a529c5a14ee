/*
 * Models one workflow transition, a move from an origin state to a destination state within an
 * issue type, and the project-level operations that sit beside it. A WorkflowTransition is either
 * loaded by id or built from values. Its edit helpers work out which states a form may offer, and
 * its writes run inside one transaction on the shared DbProvider. Every helper object created here
 * gets that same provider, so its reads and writes run on the connection the caller's transaction
 * uses. Each write begins a transaction, does its work, commits, and in its catch blocks rolls
 * back, logs and rethrows. Projects builds Project lists from access-layer rows and removes users
 * and groups across all projects, while EmailArray is a typed list of Email objects.
 */
using System;
using System.Collections;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using System.Reflection;

namespace Dynamsoft.ITA.Business
{
	// 
	//   This class represents the properties and methods of a WorkflowTransition.
	//
	public class WorkflowTransition
	{
		/// <summary>
		/// Row id of this transition; the duplicate-name, duplicate-pair and start-transition
		/// checks all skip the row with this id so that re-saving the same transition does not
		/// clash with itself.
		/// </summary>
		private int m_iWorkflowTransitionId;
		/// <summary>
		/// Issue type that scopes every state and transition lookup below.
		/// </summary>
		private int m_iIssueTypeId;
		private string m_strTransitionName;
		/// <summary>
		/// Origin state id; zero is treated as a start transition, which needs no origin state row
		/// and of which the validation allows only one per issue type.
		/// </summary>
		private int m_iOrigWorkflowStateId;
		private int m_iDestWorkflowStateId;

		/// <summary>
		/// Provider passed to every helper created by this class, so their queries share whatever
		/// transaction is open on it.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetWorkflowTransitionId() { return m_iWorkflowTransitionId; }
		public int GetIssueTypeId() { return m_iIssueTypeId; }
		public string GetTransitionName() {return m_strTransitionName;}
		public int GetOrigWorkflowStateId() {return m_iOrigWorkflowStateId;}
		public int GetDestWorkflowStateId() {return m_iDestWorkflowStateId;}
		public DbProvider GetDbProvider() {return m_objDbProvider;}


		//
		//   This is the constructor method. Instantiates the members(vars) with the database
		//data passed as params. 
		//
        public WorkflowTransition(int iWorkflowTransitionId, 
			DbProvider objDbProvider)
		{
            // Loads the row for the id; more than one row fails the assertion and no rows raises
            // enumTransitionNotExist, so a constructed object always reflects exactly one stored
            // row.
            try
            {
                // Checked first because every later call, including the access object built here,
                // uses the provider.
                AssertHelper.Assert(!(objDbProvider == null), "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataResultTable drtWorkflowTransition = null;
                WorkflowTransitionAccess objWorkflowTransitionAccess = 
                    new WorkflowTransitionAccess(m_objDbProvider);
                drtWorkflowTransition = objWorkflowTransitionAccess.SelectById(iWorkflowTransitionId);
                AssertHelper.AssertNotNull(drtWorkflowTransition, "DataResultTable drtWorkflowTransition  cannot be null.");
                AssertHelper.Assert(drtWorkflowTransition.GetRows().Count < 2, "Transition name in issue type should be unique.");

                if (drtWorkflowTransition.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumTransitionNotExist);
                }

                DataResultRow drrWorkflowTransition = drtWorkflowTransition.GetRow(0);
                

                // Fields are read by the column-name constants of the access class, so the row
                // must carry all five columns.
                m_iWorkflowTransitionId = drrWorkflowTransition.GetInt32(WorkflowTransitionAccess.WorkflowTransitionId);
                m_iIssueTypeId = drrWorkflowTransition.GetInt32(WorkflowTransitionAccess.IssueTypeId);
                m_strTransitionName = drrWorkflowTransition.GetString(WorkflowTransitionAccess.TransitionName);
                m_iOrigWorkflowStateId = drrWorkflowTransition.GetInt32(WorkflowTransitionAccess.OrigWorkflowStateId);
                m_iDestWorkflowStateId = drrWorkflowTransition.GetInt32(WorkflowTransitionAccess.DestWorkflowStateId);
            }
            catch (ITAException itaEx)
            {
                // Failures are logged with the current method and rethrown unchanged, so callers
                // see the original exception type.
                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }
		}

        /// <summary>
        /// Builds the object from values already in hand without any database read or validation
        /// beyond the non-null provider.
        /// </summary>
        public WorkflowTransition(int iWorkflowTransitionId,
            int iIssueTypeId,
            string strTransitionNam,
            int iOrigWorkflowStateId,
            int iDestWorkflowStateId, 
            DbProvider objDbProvider)
        {
            AssertHelper.Assert(!(objDbProvider == null), "DbProvider cannot be null.");
            m_objDbProvider = objDbProvider;

            m_iWorkflowTransitionId = iWorkflowTransitionId;
            m_iIssueTypeId = iIssueTypeId;
            m_strTransitionName = strTransitionNam;
            m_iOrigWorkflowStateId = iOrigWorkflowStateId;
            m_iDestWorkflowStateId = iDestWorkflowStateId;
        }

		/// <summary>
		/// Returns the states a user may pick as origin when editing this transition. A state stays
		/// available while it has fewer outgoing transitions than the number of other states
		/// (states count minus one). The current origin is always kept so the form can show the
		/// saved value. Example: with 4 states, a state that already has 3 outgoing transitions
		/// gives 3 &lt; 3, false, so it is left out unless it is this transition's origin.
		/// </summary>
		public  WorkflowStateArray GetOrigStatesForEdit()
		{
            WorkflowStateArray objOrigWorkflowStates = new WorkflowStateArray();
            try
            {                
                // States and transitions are both fetched fresh for the issue type, so the counts
                // reflect stored data rather than any unsaved change on this object.
                WorkflowStates objWorkflowStates = new WorkflowStates(m_iIssueTypeId,m_objDbProvider);
                WorkflowStateArray objWorkflowStateArray = objWorkflowStates.GetAllWorkflowStatesInIssueType();

                WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
                WorkflowTransitionArray objWorkflowTransitionArray = objWorkflowTransitions.GetAllTransitionsInIssueType();

                foreach (WorkflowState objWorkflowState in objWorkflowStateArray)
                {
                    // Counts transitions in the issue type whose origin is this state.
                    int temp = 0;
                    foreach (WorkflowTransition objWorkflowTransition in objWorkflowTransitionArray)
                    {

                        if (objWorkflowState.GetWorkflowStateId() == objWorkflowTransition.GetOrigWorkflowStateId())
                        {
                            temp++;
                        }

                    }
                    if ((temp < (objWorkflowStateArray.Count -1)) || (GetOrigWorkflowStateId() == objWorkflowState.GetWorkflowStateId()))
                    {
                        objOrigWorkflowStates.Add(objWorkflowState);
                    }

                }
                // Sorted by the value GetStateName returns, through the array's reflection-based
                // Sort.
                objOrigWorkflowStates.Sort(typeof(WorkflowState), "GetStateName", true);
            
            }
            catch (ITAException itaEx)
            {
                // The null assignment has no effect outside, since the exception is rethrown right
                // after.
                objOrigWorkflowStates = null;

                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                objOrigWorkflowStates = null;

                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }
        
            return objOrigWorkflowStates;
		}


        /// <summary>
        /// Returns the states that may be the destination for a given origin. A candidate is
        /// offered only when no other transition already goes from that origin to it. The origin
        /// itself is never offered. When the origin equals this transition's saved origin, this
        /// transition's own row does not count as a clash, so its current destination stays
        /// selectable.
        /// </summary>
        public WorkflowStateArray GetDestStatesForEdit(int iOrigStateId)
		{
            WorkflowStateArray objDestWorkflowStates = new WorkflowStateArray();
            try
            {            
                WorkflowStates objWorkflowStates = new WorkflowStates(m_iIssueTypeId,m_objDbProvider);
                WorkflowStateArray objWorkflowStateArray = objWorkflowStates.GetAllWorkflowStatesInIssueType();

                WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
                WorkflowTransitionArray objWorkflowTransitionArray = objWorkflowTransitions.GetAllTransitionsInIssueType();
                foreach (WorkflowState objWorkflowState in objWorkflowStateArray)
                {
                    // Counts transitions scanned before a clash; it reaches the array count only
                    // when none clashes.
                    int temp = 0;
                    if (objWorkflowState.GetWorkflowStateId() != iOrigStateId )
                    {
                        foreach (WorkflowTransition objWorkflowTransition in objWorkflowTransitionArray)
                        {
                            // Example: editing transition 12 (5 to 7) with origin 5, where
                            // transitions are 12 (5 to 7) and 13 (5 to 8). For state 7 only
                            // transition 12 matches, and it is excluded, so the count reaches 2
                            // and 7 is offered. For state 8, transition 13 breaks the scan at 1,
                            // so 8 is left out.
                            if ((objWorkflowTransition.GetDestWorkflowStateId() == objWorkflowState.GetWorkflowStateId() &&
                                objWorkflowTransition.GetOrigWorkflowStateId() == iOrigStateId) &&
                                ((iOrigStateId != GetOrigWorkflowStateId()) ||
                                objWorkflowTransition.GetWorkflowTransitionId() != m_iWorkflowTransitionId) )
                            {
                                break;
                            }
                            temp++;
                        }
                        // With no transitions at all both sides are zero, so every state except
                        // the origin is offered.
                        if (temp >= objWorkflowTransitionArray.Count)
                        {
                            objDestWorkflowStates.Add(objWorkflowState);
                        }
                    }
                }
                objDestWorkflowStates.Sort(typeof(WorkflowState), "GetStateName", true);
            }
            catch (ITAException itaEx)
            {
                objDestWorkflowStates = null;

                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                objDestWorkflowStates = null;

                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }
        
            return objDestWorkflowStates;
		}

		/// <summary>
		/// A new TransitionPermissions object is built on each call; nothing is cached on this
		/// instance.
		/// </summary>
		public TransitionPermissions GetTransitionPermissions()
		{
			TransitionPermissions objTransitionPermissions = 
				new TransitionPermissions(m_iWorkflowTransitionId, m_objDbProvider);
			return objTransitionPermissions;
		}


		/// <summary>
		/// Also passes the issue type id, unlike the permissions helper; a new object is built on
		/// each call.
		/// </summary>
		public FieldsInTransition GetFieldsInTransition()
		{
			FieldsInTransition objFieldsInTransition = 
				new FieldsInTransition(m_iWorkflowTransitionId, m_iIssueTypeId, m_objDbProvider);
			return objFieldsInTransition;
		}


		/// <summary>
		/// Validates and stores a new name, origin and destination in one transaction. The
		/// in-memory fields change only after the commit, so a failure leaves this object showing
		/// the stored values.
		/// </summary>
		public void SetTransitionInfo(string strTransitionName, int iOrigWorkflowStateId, int iDestWorkflowStateId)
		{
			DataResultTable drtIssueType = null;
			try
			{
				// RepeatableRead keeps rows read during validation stable until the update
				// commits.
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Validation runs inside the transaction, before the existence check and the
                // update; any ITAException it throws is caught below, rolled back and wrapped.
                ValidateFields(strTransitionName, iOrigWorkflowStateId, iDestWorkflowStateId);
				WorkflowTransitionAccess objWorkflowTransitionAccess = 
					new WorkflowTransitionAccess(m_objDbProvider);

                // Re-reads the row to confirm it still exists, with the same one-row rule as the
                // loading constructor.
                drtIssueType = objWorkflowTransitionAccess.SelectById(m_iWorkflowTransitionId);
                AssertHelper.AssertNotNull(drtIssueType, "DataResultTable drtTransition  cannot be null.");
                AssertHelper.Assert(drtIssueType.GetRows().Count < 2, "Transition in issue type should be unique!");

                if (drtIssueType.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumTransitionNotExist);
                }

                objWorkflowTransitionAccess.Update(m_iWorkflowTransitionId, strTransitionName, iOrigWorkflowStateId, iDestWorkflowStateId);

				m_objDbProvider.CommitTransaction();

				// Reached only after a successful commit; if the commit throws, the object keeps
				// its old values.
				m_strTransitionName = strTransitionName;
				m_iOrigWorkflowStateId = iOrigWorkflowStateId;
				m_iDestWorkflowStateId = iDestWorkflowStateId;
			}
			catch (ITAException itaEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
				// The wrapper names the transition by its old name, because the new name is
				// assigned only on success.
				throw new ITAException(" transition \"" + m_strTransitionName + "\"", itaEx);
			}
			catch (SystemException sysEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
				throw sysEx;
			}
		}
        
		/// <summary>
		/// Removes the transition together with its permissions and fields. Dependent rows go
		/// first, then the transition row, all inside one Serializable transaction so that a
		/// failure rolls back all three. This object's fields are left unchanged.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// The helper objects get this instance's provider, so their deletes join the open
				// transaction.
				GetTransitionPermissions().DeleteAllPermission();
				GetFieldsInTransition().DeleteAllFieldsInTransition();
				
				WorkflowTransitionAccess objWorkflowTransitionAccess =
					new WorkflowTransitionAccess(m_objDbProvider);
				objWorkflowTransitionAccess.Delete(m_iWorkflowTransitionId);
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException itaEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
				// Other ITA errors are wrapped with the transition name as context; system
				// exceptions are rethrown as they are.
				throw new ITAException(" transition \"" + m_strTransitionName + "\"", itaEx);
			}
			catch (SystemException sysEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
				throw sysEx;
			}
		}

		/// <summary>
		/// Removes one user's entries from this transition's field settings and permissions in one
		/// transaction; the transition itself is kept.
		/// </summary>
		public void DeleteTheUser(int iUserId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				GetFieldsInTransition().DeleteTheUser(iUserId);
				GetTransitionPermissions().DeleteTheUser(iUserId);
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException itaEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
				throw new ITAException(" transition \"" + m_strTransitionName + "\"", itaEx);
			}
			catch (SystemException sysEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
				throw sysEx;
			}
		}

		/// <summary>
		/// Same as DeleteTheUser, but for a group id.
		/// </summary>
		public void DeleteTheGroup(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				GetFieldsInTransition().DeleteTheGroup(iGroupId);
				GetTransitionPermissions().DeleteTheGroup(iGroupId);
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException itaEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
				throw new ITAException(" transition \"" + m_strTransitionName + "\"", itaEx);
			}
			catch (SystemException sysEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
				throw sysEx;
			}
		}

        /// <summary>
        /// Runs the checks in a fixed order: issue type, origin state, destination state, name,
        /// then the origin-destination pair. The first failing check throws, and nothing is
        /// written.
        /// </summary>
        private void ValidateFields(string strTransitionName, int iOrigWorkflowStateId, int iDestWorkflowStateId)
        {
            IsValidIssueType();
            IsValidOrigState(iOrigWorkflowStateId);
            IsValidDestState(iDestWorkflowStateId);

            IsValidName(strTransitionName);
            IsValidTransition(iOrigWorkflowStateId, iDestWorkflowStateId);
        }

        /// <summary>
        /// An origin of zero skips the lookup and marks a start transition. Any exception from
        /// loading the state, whatever its type, is turned into enumTransitionOrigStateNotExist.
        /// </summary>
        private void IsValidOrigState(int iStateId)
        {
            try
            {
                if (iStateId != 0)
                {
                    // The object is built only for the exception its constructor raises when the
                    // state is missing; the instance itself is discarded.
                    WorkflowState objWorkflowState = new WorkflowState(iStateId, m_objDbProvider);
                }
            }
            catch 
            {
                throw new ITAException(EnumITAException.enumTransitionOrigStateNotExist);
            }
        }
        /// <summary>
        /// Unlike the origin check there is no zero exemption, so every destination must load as a
        /// real state.
        /// </summary>
        private void IsValidDestState(int iStateId)
        {
            try
            {
                WorkflowState objWorkflowState = new WorkflowState(iStateId, m_objDbProvider);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumTransitionDestStateNotExist);
            }
        }
        /// <summary>
        /// Relies on the IssueType constructor to throw if the issue type is missing; its exception
        /// passes through unchanged.
        /// </summary>
        private void IsValidIssueType()
        {
            IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
        }

        /// <summary>
        /// Rejects null or empty names, names failing the 256-length helper, and names another
        /// transition in the same issue type already uses, each with its own error code.
        /// </summary>
        private void IsValidName(string strTransitionName)
        {
            if (strTransitionName == null ||
                strTransitionName == "")
            {
                throw new ITAException(EnumITAException.enumTransitionNameEmpty);
            }
            if(!Common.CheckLenIsNotLargerThan256(strTransitionName))
            {
                throw new ITAException(EnumITAException.enumTransitionNameLengthError);
            }
            if (IsNameUsedByOther(strTransitionName))
            {
                throw new ITAException(EnumITAException.enumTransitionNameExist);
            }
        }
        /// <summary>
        /// Compares names with ordinal, case-sensitive string equality, so names differing only in
        /// case do not clash. This transition's own id is excluded.
        /// </summary>
        private bool IsNameUsedByOther(string strTransitionName)
        {
            WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
            WorkflowTransitionArray objWorkflowTransitionArray = 
                objWorkflowTransitions.GetAllTransitionsInIssueType();

            foreach (WorkflowTransition objWorkflowTransition in objWorkflowTransitionArray)
            {
                if (objWorkflowTransition.GetTransitionName() == strTransitionName &&
                    objWorkflowTransition.GetIssueTypeId() == m_iIssueTypeId &&
                    objWorkflowTransition.GetWorkflowTransitionId() != m_iWorkflowTransitionId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rejects an origin equal to its destination, a pair another transition already covers,
        /// and, when the origin is zero, a second start transition. Example: origin 0 and
        /// destination 0 fail on the first test before the start-transition check runs.
        /// </summary>
        private void IsValidTransition(int iOrigWorkflowStateId, int iDestWorkflowStateId)
        {
            if (iOrigWorkflowStateId == iDestWorkflowStateId)
            {
                throw new ITAException(EnumITAException.enumTransitionOrigNotSameAsDest);
            }
            if (GetIsTransitionExist(iOrigWorkflowStateId, iDestWorkflowStateId))
            {
                throw new ITAException(EnumITAException.enumTransitionExist);
            }
            if (iOrigWorkflowStateId == 0)
            {
                if (GetIsStartTransitionExist(iOrigWorkflowStateId, iDestWorkflowStateId))
                {
                    throw new ITAException(EnumITAException.enumTransitionStrartTransitionExist);
                }
            }
        }

        /// <summary>
        /// Scans every transition in the issue type for the same origin and destination pair; this
        /// transition's own row is skipped so an unchanged save passes.
        /// </summary>
        private bool GetIsTransitionExist(int iOrigWorkflowStateId, int iDestWorkflowStateId)
        {
            WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
            WorkflowTransitionArray objWorkflowTransitionArray = objWorkflowTransitions.GetAllTransitionsInIssueType();
            foreach (WorkflowTransition objWorkflowTransition in objWorkflowTransitionArray)
            {
                if (objWorkflowTransition.GetOrigWorkflowStateId() == iOrigWorkflowStateId &&
                    objWorkflowTransition.GetDestWorkflowStateId() == iDestWorkflowStateId &&
                    objWorkflowTransition.GetIssueTypeId() == m_iIssueTypeId &&
                    objWorkflowTransition.GetWorkflowTransitionId() != m_iWorkflowTransitionId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null result from GetStartTransition means the issue type has none. A start transition
        /// that is this one is not a clash.
        /// </summary>
        private bool GetIsStartTransitionExist(int iOrigWorkflowStateId, int iDestWorkflowStateId)
        {
            WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
            WorkflowTransition objWorkflowTransition = objWorkflowTransitions.GetStartTransition();
            
            if (objWorkflowTransition != null && 
                objWorkflowTransition.GetWorkflowTransitionId() != m_iWorkflowTransitionId)
            {
                return true;
            }
            return false;
        }
	}

    /// <summary>
    /// Project-list and cross-project operations, using the m_objDbProvider it inherits from
    /// ProjectOrTemplates.
    /// </summary>
    public class Projects: ProjectOrTemplates
    {
        //   This is the constructor method.
        public Projects(DbProvider objDbPovider)
            :base(objDbPovider)
        {
        }

        /// <summary>
        /// Turns every row from GetList(false) into a Project carrying id, name, description and
        /// active flag; inactive projects are included.
        /// </summary>
        public ProjectArray GetAllProjects()
        {
            ProjectArray objProjectArray = null;
            try
            {
                objProjectArray = new ProjectArray();
                ProjectOrTemplateAccess objProjectAccess = new ProjectOrTemplateAccess(m_objDbProvider);
                DataResultTable drtProjects = objProjectAccess.GetList(false);
                foreach (DataResultRow drrProject in drtProjects.GetRows())
                {
                    Project objProject = new Project(
                        drrProject.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId),
                        drrProject.GetString(ProjectOrTemplateAccess.Name),
                        drrProject.GetString(ProjectOrTemplateAccess.Description),
                        drrProject.GetBoolean(ProjectOrTemplateAccess.IsActive),
                        m_objDbProvider);
                    objProjectArray.Add(objProject);
                }

            }
            catch (ITAException itaEx)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sysEx.Message);
                throw sysEx;
            }
            // Returns an empty array, never null, when no rows come back.
            return objProjectArray;
        }

        /// <summary>
        /// Filters GetAllProjects in memory and keeps only projects whose active flag is set.
        /// </summary>
        public ProjectArray GetAllActiveProjects()
        {
            ProjectArray objProjectArray = new ProjectArray();
            ProjectArray objProjectTotalArray = GetAllProjects();
            foreach (Project objProject in objProjectTotalArray)
            {
                if (objProject.GetIsActive())
                {
                    objProjectArray.Add(objProject);
                }
            }
            return objProjectArray;
        }

        /// <summary>
        /// Keeps active projects in which the given id is a member as a user; the true argument
        /// selects user rather than group membership.
        /// </summary>
        public ProjectArray GetMyAllProjects(int iUserId)
        {
            ProjectArray objMyProjectArray = new ProjectArray();

            ProjectArray objTotalProjectArray = GetAllActiveProjects();
            foreach(Project objProject in objTotalProjectArray)
            {
                if (objProject.IsProjectMember(iUserId, true))
                {
                    objMyProjectArray.Add(objProject);
                }
            }

            return objMyProjectArray;
        }

        /// <summary>
        /// Shortcut to GetMyAllCanDoProjects with the edit-issues permission.
        /// </summary>
        public ProjectArray GetMyAllCanEditProjects(int iUserId)
        {
            return GetMyAllCanDoProjects(iUserId,EnumProjectPermissionType.enumEditIssues);
        }

        /// <summary>
        /// The access layer chooses the projects for the user and permission type (the enum cast to
        /// int); inactive projects are then dropped here.
        /// </summary>
        public ProjectArray GetMyAllCanDoProjects(int iUserId, 
            EnumProjectPermissionType enumProjectPermission)
        {
            ProjectArray objProjectArray = null;
            try
            {
                objProjectArray = new ProjectArray();
                int iPermissionType = (int)enumProjectPermission;

                ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess(m_objDbProvider);

                DataResultTable drtProject = 
                    objProjectOrTemplateAccess.SelectProjectsUserHasPermission(iUserId, iPermissionType);
                foreach (DataResultRow drrProject in drtProject.GetRows())
                {
                    Project objProject = new Project(
                        drrProject.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId),
                        drrProject.GetString(ProjectOrTemplateAccess.Name),
                        drrProject.GetString(ProjectOrTemplateAccess.Description),
                        drrProject.GetBoolean(ProjectOrTemplateAccess.IsActive),
                        m_objDbProvider);
                    if (objProject.GetIsActive())
                    {
                        objProjectArray.Add(objProject);
                    }
                }

            }
            catch (ITAException itaEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }
            return objProjectArray;
        }

        /// <summary>
        /// Same as GetMyAllCanDoProjects, but the access layer is given two permission types;
        /// inactive projects are again dropped.
        /// </summary>
        public ProjectArray GetMyAllCanDoTwoProjects(int iUserId, 
            EnumProjectPermissionType enumProjectPermission1,
            EnumProjectPermissionType enumProjectPermission2)
        {
            ProjectArray objProjectArray = null;
            try
            {
                objProjectArray = new ProjectArray();
                int iPermissionType1 = (int)enumProjectPermission1;
                int iPermissionType2 = (int)enumProjectPermission2;

                ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess(m_objDbProvider);

                DataResultTable drtProject = 
                    objProjectOrTemplateAccess.SelectProjectsUserHasPermissions(
                     iUserId, iPermissionType1, iPermissionType2);

                foreach (DataResultRow drrProject in drtProject.GetRows())
                {
                    Project objProject = new Project(
                        drrProject.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId),
                        drrProject.GetString(ProjectOrTemplateAccess.Name),
                        drrProject.GetString(ProjectOrTemplateAccess.Description),
                        drrProject.GetBoolean(ProjectOrTemplateAccess.IsActive),
                        m_objDbProvider);
                    if (objProject.GetIsActive())
                    {
                        objProjectArray.Add(objProject);
                    }
                }

            }
            catch (ITAException itaEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }
            return objProjectArray;
        }

        /// <summary>
        /// Shortcut to GetMyAllCanDoProjects with the view-issues permission.
        /// </summary>
        public ProjectArray GetMyAllCanViewProjects(int iUserId)
        {
            return GetMyAllCanDoProjects(iUserId,EnumProjectPermissionType.enumViewIssues);
        }

        /// <summary>
        /// Lists projects the access layer reports as containing the field; unlike the permission
        /// queries, inactive projects are kept.
        /// </summary>
        public ProjectArray GetAllProjectsTheFieldIn(int iFieldId)
        {
            ProjectArray objProjectArray = new ProjectArray();

            ProjectOrTemplateAccess objProjectAccess = new ProjectOrTemplateAccess(m_objDbProvider);
            DataResultTable drtProjects = objProjectAccess.GetProjectsTheFieldIn(iFieldId);

            foreach (DataResultRow drrProject in drtProjects.GetRows())
            {
                Project objProject = new Project(
                    drrProject.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId),
                    drrProject.GetString(ProjectOrTemplateAccess.Name),
                    drrProject.GetString(ProjectOrTemplateAccess.Description),
                    drrProject.GetBoolean(ProjectOrTemplateAccess.IsActive),
                    m_objDbProvider);
                objProjectArray.Add(objProject);
            }
            return objProjectArray;
        }


        /// <summary>
        /// Delegates to the base AddProjectOrTemplate with fixed flag values false and true and
        /// returns the id it gives back.
        /// </summary>
        public int AddProject(string strName,
            string strDescription, 
            int iCreatorId)
        {

            return AddProjectOrTemplate(false, strName, strDescription, true, iCreatorId);
        }

        /// <summary>
        /// Creates a project and copies a template's content into it inside one Serializable
        /// transaction. The project is added before the template is loaded, so if loading or
        /// copying throws, the rollback also removes the new project.
        /// </summary>
        public int CopyFromProjectTemplate(int iSourceProjectTemplateId,
            string strTargetProjectName,
            string strTargetProjectDescription, int iOperatorId)
        {
            int iProjectId;
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                iProjectId = AddProject(
                    strTargetProjectName, strTargetProjectDescription, iOperatorId);
                // The loaded object is not used afterwards; building it only raises an exception
                // if the source template cannot be loaded.
                ProjectTemplate objProjectTemplate = new ProjectTemplate(iSourceProjectTemplateId, m_objDbProvider);

                CopyFromSourceToTarget(iSourceProjectTemplateId, iProjectId, iOperatorId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaEx)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }

            // Assigned on every path that reaches here, since each catch block rethrows.
            return iProjectId;
        }

		/// <summary>
		/// Used when delete a user
		/// </summary>
		public void DeleteTheUserInProjects(int iUserId)
		{
			// Walks every project, active or not, removing the user's project permissions and then
			// its entries in the project's issue types. All of this runs in one transaction, so a
			// failure in any project rolls back the rest.
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				foreach (Project objProject in GetAllProjects())
				{	
					ProjectPermissions  objProjectPermissions = 
						new ProjectPermissions(objProject.GetId(), m_objDbProvider);
					objProjectPermissions.DeleteTheUserPermission(iUserId);

					IssueTypes objIssueTypes = 
						new IssueTypes(objProject.GetId(), m_objDbProvider);
					objIssueTypes.DeleteTheUserInIssueTypes(iUserId);
				}
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException itaEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
				throw itaEx;
			}
			catch (SystemException sysEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
				throw sysEx;
			}
		}

        /// <summary>
        /// Used when delete a group
        /// </summary>
        public void DeleteTheGroupInProjects(int iGroupId)
        {
            // Group counterpart of DeleteTheUserInProjects, with the same all-projects scope and
            // single transaction.
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                foreach (Project objProject in GetAllProjects())
                {
                    ProjectPermissions  objProjectPermissions = 
                        new ProjectPermissions(objProject.GetId(), m_objDbProvider);
                    objProjectPermissions.DeleteTheGroupPermission(iGroupId);

                    IssueTypes objIssueTypes = 
                        new IssueTypes(objProject.GetId(), m_objDbProvider);
                    objIssueTypes.DeleteTheGroupInIssueTypes(iGroupId);
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaEx)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(),itaEx.Message);
                throw itaEx;
            }
            catch (SystemException sysEx)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(),sysEx.Message);
                throw sysEx;
            }
        }
    }

    /// <summary>
    /// Project specialisation of ProjectOrTemplate that passes false as the base's flag and
    /// forwards the member queries to the base routines.
    /// </summary>
    public class Project : ProjectOrTemplate
    {
        /// <summary>
        ///   This is the constructor method. Instantiates the members(vars) with the database
        /// data passed as params. 
        /// </summary>
        public Project(int iProjectId, DbProvider objDbPovider):
            base(iProjectId, false, objDbPovider)
        {
        }

        /// <summary>
        /// The values constructor passes the flag before the id, while the id constructor passes it
        /// after, matching two different base constructors.
        /// </summary>
        public Project(int iProjectId, string strName, string strDescription, bool isActive, DbProvider objDbPovider):
            base(false,iProjectId,strName,strDescription, isActive, objDbPovider)
        {
        }

        /// <summary>
        /// isUser tells the base whether the id is a user id (true) or a group id (false).
        /// </summary>
        public bool IsProjectMember(int iUserOrGroupId, bool isUser)
        {
            return IsProjectOrTemplateMember(iUserOrGroupId,isUser);
        }

        public GroupArray GetProjectMemberGroups()
        {
            return GetProjectOrTemplateMemberGroups();
        }

		public UserArray GetProjectMemberUsers()
		{
            return GetProjectOrTemplateMemberUsers();
		}

        /// <summary>
        /// Collects the fields usable as report filters. It takes the distinct fields with allowed
        /// values across all of the project's issue types, adds the project field and the
        /// originated-email field, and sorts by GetFieldName. Example: issue types giving field ids
        /// [3,5] and [5,9] yield fields 3, 5 and 9 plus the two fixed fields, five in all.
        /// </summary>
        public FieldArray GetFieldsWhichUsedAsReportFilterField()
        {
            FieldArray objAllFieldArray = new FieldArray();

            IList objFieldIdList = new ArrayList();
            IssueTypeArray objIssueTypeArray = GetIssueTypes().GetAllIssueTypes();
            foreach (IssueType objIssueType in objIssueTypeArray)
            {
                IntArray objIntArray = objIssueType.GetFieldsInIssueType().GetAllowedValuesFieldId();
                foreach (int iFieldId in objIntArray)
                {
                    int j;
                    // Linear scan of the ids seen so far; j ends equal to the list count only when
                    // the id is new.
                    for (j = 0; j < objFieldIdList.Count; j++)
                    {
                        if ((int)objFieldIdList[j] == iFieldId)
                        {
                            break;
                        }
                    }
                    if (j >= objFieldIdList.Count)
                    {
                        objFieldIdList.Add(iFieldId);
                        Field objField = new Field(iFieldId, m_objDbProvider);
                        objAllFieldArray.Add(objField);                        
                    }
                }
            }
            // The two fixed fields are appended without the duplicate check used for the
            // issue-type fields.
            Field objProjectNameField = new Field((int)EnumSystemAndCommonField.enumProject, m_objDbProvider);
            objAllFieldArray.Add(objProjectNameField);                        

            Field objOriginatedEmailField = new Field((int)EnumIssueBuildInFieldId.enumOriginatedEmail, m_objDbProvider);
            objAllFieldArray.Add(objOriginatedEmailField);                        

            objAllFieldArray.Sort(typeof(Field), "GetFieldName", true);

            return objAllFieldArray;
        }

        /// <summary>
        /// Same collection as the report-filter method, but only the originated-email field is
        /// appended, not the project field.
        /// </summary>
        public FieldArray GetFieldsWhichUsedAsTrendReportFilterField()
        {
            FieldArray objAllFieldArray = new FieldArray();

            IList objFieldIdList = new ArrayList();
            IssueTypeArray objIssueTypeArray = GetIssueTypes().GetAllIssueTypes();
            foreach (IssueType objIssueType in objIssueTypeArray)
            {
                IntArray objIntArray = objIssueType.GetFieldsInIssueType().GetAllowedValuesFieldId();
                foreach (int iFieldId in objIntArray)
                {
                    int j;
                    for (j = 0; j < objFieldIdList.Count; j++)
                    {
                        if ((int)objFieldIdList[j] == iFieldId)
                        {
                            break;
                        }
                    }
                    if (j >= objFieldIdList.Count)
                    {
                        objFieldIdList.Add(iFieldId);
                        Field objField = new Field(iFieldId, m_objDbProvider);
                        objAllFieldArray.Add(objField);                        
                    }
                }
            }

            Field objOriginatedEmailField = new Field((int)EnumIssueBuildInFieldId.enumOriginatedEmail, m_objDbProvider);
            objAllFieldArray.Add(objOriginatedEmailField);                        

            objAllFieldArray.Sort(typeof(Field), "GetFieldName", true);

            return objAllFieldArray;
        }
	}
    /// <summary>
    /// Typed wrapper over CollectionBase that accepts only Email objects through Add.
    /// </summary>
    public class EmailArray : System.Collections.CollectionBase
    {

        public void Add(Email objEmail) 
        { 
            List.Add(objEmail); 
        }

        /// <summary>
        /// Casts the stored item back to Email; an index outside the list makes the underlying list
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public Email Get(int index) { return (Email)List[index]; }

    }
}
