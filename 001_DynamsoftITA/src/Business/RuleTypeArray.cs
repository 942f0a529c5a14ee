/*
 * Typed list of RuleType objects over CBase's List. Add rejects null with ArgumentNullException,
 * Get casts the entry at an index, and Set silently ignores an index outside 0 to Count-1 but
 * accepts a null value.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.Business
{
    public class RuleTypeArray : CBase
    {
        public RuleTypeArray()
        {
        }

        public void Add(RuleType objRuleType)
        {
            if (objRuleType == null)
            {
                throw new ArgumentNullException("objRuleType", "'objRuleType' argument cannot be null.");
            }
            this.List.Add(objRuleType);
        }

        public RuleType Get(int index)
        {
            return (RuleType)this.List[index];
        }

        public void Set(int index, RuleType objRuleType)
        {
            if (index >= 0 && index < Count)
            {
                this.List[index] = objRuleType;
            }
        }
    }

}
