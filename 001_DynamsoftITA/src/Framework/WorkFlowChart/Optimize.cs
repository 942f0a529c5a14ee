/*
 * Orders workflow states for drawing a chart so that transitions cross as little as possible, then
 * orders the transitions by span. OptimizeStateList fetches states and transitions from
 * DataProvider and numbers the states alphabetically through SortState. It then finds a start
 * state, pins it to sequence id 1, and for up to seven states tries every order of the others,
 * scoring each order with GetCrossingPoint and GetDownCount. The two public lists are the shared
 * state: the lookup helpers read the current sequence ids in m_aryStates, so their answers depend
 * on OptimizeStateList or SortState having numbered the states.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	public class Optimize
	{
		/// <summary>
		/// Working list of State objects; OptimizeStateList rewrites its order and each state's
		/// sequence id, and every lookup helper reads it.
		/// </summary>
		public ArrayList m_aryStates = new ArrayList();

		/// <summary>
		/// Transitions loaded together with the states; GetStartStateId reads this list and
		/// OptimizeTransitionList reorders it in place.
		/// </summary>
		public ArrayList m_aryTransitions = new ArrayList();
 
        public Optimize()
        {
            m_aryStates = new ArrayList();
            m_aryTransitions = new ArrayList();
        }
        public ArrayList OptimizeStateList()
        {
            m_aryStates = DataProvider.GetStateList();
            // After SortState, each state's sequence id and StateSN equal its 1-based position in
            // name order; later steps rely on this when they index m_aryStates[Sn - 1].
            m_aryStates = SortState(m_aryStates, EnumSortType.enumAsc);
            m_aryTransitions = DataProvider.GetTransitionList();
            ArrayList arytmpTransitions = new ArrayList();
            Transition tranDownTemp = new Transition(0, 0, 0);
            Transition tranUpTemp = new Transition(0, 0, 0);
            int iStateCount = m_aryStates.Count;
            // With no states or no transitions there is nothing to arrange, and the name-sorted
            // list is returned as it is.
            if (iStateCount == 0)
            {
                return m_aryStates;
            }
            int iTransitionCount = m_aryTransitions.Count;
            if (iTransitionCount == 0)
            {
                return m_aryStates;
            }
            int iStartSequenceId = GetStartStateId();
            int iSortTypeCounts;
            int iN;
            State stateTemp = new State();
            int iPosition = 1;
            // Without a start state all n states are permuted. Otherwise the start state's
            // sequence id is swapped with the first state's, so the start holds 1 and only the
            // other n-1 states are permuted. Example: a start at position 4 gives iPosition 3; the
            // start gets id 1 and the first state gets id 4.
            if (iStartSequenceId == 0)
            {
                iSortTypeCounts = GetSortCount(iStateCount, iStateCount);
                iN = iStateCount;
            }
            else
            {
                iSortTypeCounts = GetSortCount(iStateCount - 1, iStateCount - 1);
                iPosition = GetSequenceIdByStateId(iStartSequenceId) - 1;
                stateTemp = (State)m_aryStates[GetSequenceIdByStateId(iStartSequenceId) - 1];
                stateTemp.setSequenceId(1);
                stateTemp = (State)m_aryStates[0];
                stateTemp.setSequenceId(iPosition + 1);
                iN = iStateCount - 1;
            }
            int iPositionId;
            State stateTempPositionId;
            int iTempPositionId;
            // Trying every order costs n! crossing counts, so above seven states (7! = 5040) no
            // search is done; the start state is only moved to the front of the list, by comparing
            // the ids just swapped.
            if (iStateCount > 7)
            {
                stateTemp = (State)m_aryStates[iPosition];
                iPositionId = stateTemp.GetSequenceId();
                stateTempPositionId = (State)m_aryStates[0];
                iTempPositionId = stateTempPositionId.GetSequenceId();
                if (iPositionId < iTempPositionId)
                {
                    m_aryStates[iPosition] = stateTempPositionId;
                    m_aryStates[0] = stateTemp;
                }
                OptimizeTransitionList();
                return m_aryStates;
            }
            // A single state that is also the start leaves nothing to permute.
            if (iN <= 0)
            {
                return m_aryStates;
            }
            ArrayList[] arySortType = new ArrayList[iSortTypeCounts + 1];
            // Sort(iN, iN) returns every ordering of 1..iN at indexes 1..iN!; index 0 stays empty,
            // which is why the loops below start at 1.
            arySortType = Sort(iN, iN);
            int iMinCounts = 0;
            int iMinDownCounts = 0;
            int[] iMinPointer = new int[arySortType.Length];

            int iMinPointerIndex = 0;
            // When a start state exists it keeps id 1, so each permutation value is shifted by one
            // to fill ids 2..n.
            int iStartSequenceIdCompenstate = 0;
            if (iStartSequenceId != 0)
            {
                iStartSequenceIdCompenstate = 1;
            }
            for (int iSortTypeIndex = 1; iSortTypeIndex <= arySortType.Length - 1; iSortTypeIndex++)
            {
                int tempP = 0;
                int Sn;
                // States are visited in StateSN order, skipping the start state, and each takes
                // the next value of the current permutation as its sequence id.
                for (Sn = 1; Sn <= iStateCount; Sn++)
                {
                    if (iStartSequenceId == GetStateIdByStateSN(Sn))
                    {
                        continue;
                    }
                    int iElementValue = (int)arySortType[iSortTypeIndex][tempP] + iStartSequenceIdCompenstate;
                    stateTemp = (State)m_aryStates[Sn - 1];
                    stateTemp.setSequenceId(iElementValue);
                    tempP++;
                }
                int iCurrentCount = GetCrossingPoint(m_aryTransitions);
                int iCurrentDowncount = GetDownCount(m_aryTransitions);
                // Selection rule: fewer crossings wins, and on equal crossings more forward (down)
                // transitions wins. A full tie is appended to iMinPointer, but only
                // iMinPointer[0], the first best order, is applied afterwards.
                if (iSortTypeIndex == 1)
                {
                    iMinPointerIndex = 0;
                    iMinPointer[iMinPointerIndex] = iSortTypeIndex;
                    iMinCounts = iCurrentCount;
                    iMinDownCounts = iCurrentDowncount;
                }
                else
                {
                    if (iCurrentCount == iMinCounts && iCurrentDowncount >= iMinDownCounts)
                    {
                        if (iCurrentDowncount == iMinDownCounts)
                        {
                            iMinPointerIndex++;
                            iMinPointer[iMinPointerIndex] = iSortTypeIndex;
                        }
                        if (iCurrentDowncount > iMinDownCounts)
                        {
                            iMinPointerIndex = 0;
                            iMinPointer[0] = iSortTypeIndex;
                            iMinDownCounts = iCurrentDowncount;
                        }
                    }
                    if (iCurrentCount < iMinCounts)
                    {
                        iMinCounts = iCurrentCount;
                        iMinPointerIndex = 0;
                        iMinPointer[0] = iSortTypeIndex;
                        iMinDownCounts = iCurrentDowncount;
                    }
                    arytmpTransitions.Clear();
                }
            }
            if (iMinPointer[0] != 0)
            {
                int j = 0;
                int iElementValue = 1;
                int Sn;
                for (Sn = 1; Sn <= iStateCount; Sn++)
                {
                    if (iStartSequenceId == GetStateIdByStateSN(Sn))
                    {
                        continue;
                    }
                    // Reapplies the winning permutation, since the loop above left the last tried
                    // one in place.
                    iElementValue = (int)arySortType[iMinPointer[0]][j] + iStartSequenceIdCompenstate;
                    stateTemp = (State)m_aryStates[Sn - 1];
                    stateTemp.setSequenceId(iElementValue);
                    j++;
                }
                int iCurrentSequenceId = 1;
                int iNextSequenceId = 2;
                State stateNext = new State();

                // Bubble sort by sequence id, so the list order matches the chosen ids, with the
                // start state first when there is one.
                for (int i = 1; i <= iStateCount - 1; i++)
                {
                    for (int k = 1; k <= iStateCount - i; k++)
                    {
                        stateTemp = (State)m_aryStates[k];
                        iCurrentSequenceId = stateTemp.GetSequenceId();
                        stateNext = (State)m_aryStates[k - 1];
                        iNextSequenceId = stateNext.GetSequenceId();
                        if (iCurrentSequenceId < iNextSequenceId)
                        {
                            m_aryStates[k] = stateNext;
                            m_aryStates[k - 1] = stateTemp;
                        }
                    }
                }
            }
            OptimizeTransitionList();
            return m_aryStates;
        }
        /// <summary>
        /// When called with iR equal to iN, as OptimizeStateList does, builds all orderings of
        /// 1..iN by taking the orderings of 1..iN-1 and inserting iN at every position from last to
        /// first. Example: Sort(2,2) gives an empty slot followed by {1,2} and {2,1}.
        /// </summary>
        public ArrayList[] Sort(int iN, int iR)
        {
            int i = 0;
            int numberOFsortTypes = 1;
            i = iN - iR + 1;
            for (; i <= iN; i++)
            {
                numberOFsortTypes *= i;
            }
            ArrayList[] result = new ArrayList[numberOFsortTypes+1];
            if (iR == 1)
            {
                for (i = 1; i <= numberOFsortTypes; i++)
                {
                    ArrayList temp = new ArrayList();
                    temp.Add(i);
                    result[i] = temp;
                }
            }
            else
            {
                int index = 1;
                ArrayList[] sorted_list = Sort(iN - 1, iR - 1);

                for (i = 1; i < sorted_list.Length; i++)
                {
                    for (int j = sorted_list[i].Count; j >= 0; --j)
                    {
                        for (int k = iR; k <= iN; k++)
                        {
                            // The copy restores sorted_list[i] after each insert, so the next
                            // position starts from the unmodified shorter ordering while the
                            // extended list is kept in result.
                            ArrayList temp = new ArrayList();
                            for (int v = 0; v < sorted_list[i].Count; v++)
                            {
                                temp.Add(sorted_list[i][v]);
                            }
                            sorted_list[i].Insert(j, k);
                            result[index] = sorted_list[i];
                            index++;
                            sorted_list[i] = temp;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Product iN × (iN-1) × … × (iN-iR+1); with iN equal to iR this is iN!, for example
        /// GetSortCount(4, 4) = 24.
        /// </summary>
        public int GetSortCount(int iN, int iR)
		{
			int i = 0;
			int numberOFsortTypes = 1;
			i = iN - iR + 1;
			for (; i <= iN; i++)
			{
				numberOFsortTypes *= i;
			}
			return numberOFsortTypes;
		}
		/// <summary>
		/// Counts pairs of transitions that run in the same direction and whose spans interleave,
		/// using the current sequence ids. Example: 1→3 with 2→4 counts, while 1→4 with 2→3
		/// (nested), 1→2 with 3→4 (disjoint), and any pair running in opposite directions do not.
		/// </summary>
		public int GetCrossingPoint(ArrayList aryTransitonList)
		{
			int i;
			int Counts = 0;
			int Len = aryTransitonList.Count;
			ArrayList a1 = new ArrayList();
			for (i = 0; i < Len; i++)
			{
				Transition tmpTransition = (Transition)aryTransitonList[i];
				int Snm1 = tmpTransition.GetOrigStateID();
				int Sn1 = tmpTransition.GetDestStateID();
				int sm1 = GetSequenceIdByStateId(Snm1);
				int sn1 = GetSequenceIdByStateId(Sn1);
				for (int j = i + 1; j < Len; j++)
				{
					tmpTransition = (Transition)aryTransitonList[j];
					int Snm2 = tmpTransition.GetOrigStateID();
					int Sn2 = tmpTransition.GetDestStateID();
					int sm2 = GetSequenceIdByStateId(Snm2);
					int sn2 = GetSequenceIdByStateId(Sn2);
					if ((((sn1 - sm1) * (sn2 - sm2)) > 0) && (((sn2 - sn1) * (sm2 - sm1)) > 0) && (((sn2 - sm1) * (sn1 - sm2)) > 0))
					{
						Counts = Counts + 1;
					}
				}
			}
			return Counts;
		}
		/// <summary>
		/// A transition whose origin id is 0 names the start directly and is returned first.
		/// Otherwise the start is the state with the lowest sequence id that no transition enters,
		/// and 0 means every state is entered by some transition.
		/// </summary>
		public int GetStartStateId()
		{
			int i;
			int[] stateIdArray = new int[m_aryStates.Count+1];
			i = 1;
			for (; i <= (stateIdArray.Length - 1); i++)
			{
				stateIdArray[i] = 1;
			}
			int iTransitionCount = m_aryTransitions.Count;
			i = 0;
			for (; i < iTransitionCount; i++)
			{
				Transition t = (Transition)m_aryTransitions[i];
				if (t.GetOrigStateID() == 0)
				{
					return t.GetDestStateID();
				}
			}
			i = 0;
			for (; i < iTransitionCount; i++)
			{
				Transition tmpTransition = (Transition)m_aryTransitions[i];
				stateIdArray[GetSequenceIdByStateId(tmpTransition.GetDestStateID())] = 0;
			}
			i = 1;
			for (; i <= stateIdArray.Length - 1; i++)
			{
				if (stateIdArray[i] == 1)
				{
					return GetStateIdBySequenceId(i);
				}
			}
			return 0;
		}
		/// <summary>
		/// Counts transitions that point forward in the current order, with the origin id lower
		/// than the destination id; for example 1→3 counts and 3→1 does not.
		/// </summary>
		public int GetDownCount(ArrayList aryTransitionList)
		{
			int iCounter = 0;
			Transition t = new Transition(0, 0, 0);
			for (int k = 1; k <= aryTransitionList.Count; k++)
			{
				t = (Transition)aryTransitionList[k - 1];
				if (GetSequenceIdByStateId(t.GetOrigStateID()) < GetSequenceIdByStateId(t.GetDestStateID()))
				{
					iCounter++;
				}
			}
			return iCounter;
		}
		/// <summary>
		/// Linear search that returns -1 for a null list, for a non-positive id such as the 0
		/// origin, or for an unknown id; GetCrossingPoint uses that -1 as a position.
		/// </summary>
		public int GetSequenceIdByStateId(int StateId)
        {
            ArrayList aryStates = new ArrayList();
            aryStates = m_aryStates;
            if (aryStates == null)
            {
                return (-1);
            }

            if (StateId > 0)
            {
                State s = new State();
                for (int i = 0; i < aryStates.Count; i++)
                {
                    s = (State)aryStates[i];
                    if (StateId == s.GetStateId())
                    {
                        return (s.GetSequenceId());
                    }
                }
            }
            return (-1);
        }
        public int GetStateIdBySequenceId(int SequenceId)
        {
            ArrayList aryStates = new ArrayList();
            aryStates = m_aryStates;
            if (aryStates == null)
            {
                return (-1);
            }

            if ((SequenceId > 0) && (SequenceId <= aryStates.Count))
            {
                State s = new State();
                for (int i = 0; i < aryStates.Count; i++)
                {
                    s = (State)aryStates[i];
                    if (SequenceId == s.GetSequenceId())
                    {
                        return (s.GetStateId());
                    }
                }
            }
            return (-1);
        }
        /// <summary>
        /// Looks up by StateSN, the name-order number set by SortState, which stays fixed while
        /// sequence ids are permuted.
        /// </summary>
        public int GetStateIdByStateSN(int StateSN)
        {
            ArrayList aryStates = new ArrayList();
            aryStates = m_aryStates;
            if (aryStates == null)
            {
                return (-1);
            }

            if ((StateSN > 0) && (StateSN <= aryStates.Count))
            {
                State s = new State();
                for (int i = 0; i < aryStates.Count; i++)
                {
                    s = (State)aryStates[i];
                    if (StateSN == s.GetStateSN())
                    {
                        return (s.GetStateId());
                    }
                }
            }
            return (-1);
        }
        /// <summary>
        /// Reorders transitions so that longer spans come first, where a span is the distance
        /// between the two end states' positions in the current m_aryStates list; an id not in the
        /// list, such as origin 0, counts as position 0. Each outer pass leaves the longest
        /// remaining span at index k, and equal spans are not swapped. Example: spans 1, 3, 2
        /// become 3, 2, 1.
        /// </summary>
        public void OptimizeTransitionList()
        {
            int Counts = m_aryTransitions.Count;
            int StateCount = m_aryStates.Count;
            Transition transekt2 = null;
            for (int k = 0; k < Counts - 1; k++)
            {
                for (int l = k + 1; l < Counts; l++)
                {
                    int Tu = 0;
                    int Td = 0;
                    int Ju = 0;
                    int Jd = 0;
                    for (int n = 0; n < StateCount; n++)
                    {
                        if (((Transition)m_aryTransitions[k]).GetOrigStateID() == ((State)m_aryStates[n]).GetStateId())
                        {
                            Tu = n + 1;
                        }
                        if (((Transition)m_aryTransitions[k]).GetDestStateID() == ((State)m_aryStates[n]).GetStateId())
                        {
                            Td = n + 1;
                        }
                        if (((Transition)m_aryTransitions[l]).GetOrigStateID() == ((State)m_aryStates[n]).GetStateId())
                        {
                            Ju = n + 1;
                        }
                        if (((Transition)m_aryTransitions[l]).GetDestStateID() == ((State)m_aryStates[n]).GetStateId())
                        {
                            Jd = n + 1;
                        }
                    }
                    if (Math.Abs(Td - Tu) < Math.Abs(Jd - Ju))
                    {
                        transekt2 = (Transition)m_aryTransitions[k];
                        m_aryTransitions[k] = m_aryTransitions[l];
                        m_aryTransitions[l] = transekt2;
                    }
                }
            }
        }
        /// <summary>
        /// Returns a new list ordered by state name and stamps each State object in place with a
        /// sequence id and StateSN equal to its 1-based rank. Ascending uses the default string
        /// comparison and descending uses PopulatePublic; any other sort type keeps the input order
        /// but still numbers it. A null or empty list gives an empty list.
        /// </summary>
        public static ArrayList SortState(ArrayList dataList, EnumSortType sortType)
        {
            ArrayList ret = new ArrayList();
            IComparer COMPARER = new PopulatePublic();
            if (dataList != null && dataList.Count > 0)
            {
                int iLen = dataList.Count;
                int[] itemIndexArray = new int[iLen];
                if (sortType == EnumSortType.enumAsc || sortType == EnumSortType.enumDesc)
                {
                    string[] keyArray = new string[iLen];
                    for (int i = 0; i < iLen; i++)
                    {
                        keyArray[i] = ((State)dataList[i]).GetStateName();
                        itemIndexArray[i] = i;
                    }
                    if (sortType == EnumSortType.enumAsc)
                    {
                        Array.Sort(keyArray, itemIndexArray);
                    }
                    else if (sortType == EnumSortType.enumDesc)
                    {
                        Array.Sort(keyArray, itemIndexArray, COMPARER);
                    }
                }
                for (int i = 0; i < itemIndexArray.Length; i++)
                {
                    ((State)dataList[itemIndexArray[i]]).setSequenceId(i + 1);
                    ((State)dataList[itemIndexArray[i]]).SetStateSN(i + 1);
                    ret.Add((dataList[itemIndexArray[i]]));
                }
            }
            return (ret);
        }
	}
}
