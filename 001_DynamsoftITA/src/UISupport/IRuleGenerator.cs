/*
 * Contract for an object that produces its rule script as one string.
 */
namespace Dynamsoft.ITA.UISupport
{
    public interface IRuleGenerator
    {
        string GetRuleScript();
    }
}
