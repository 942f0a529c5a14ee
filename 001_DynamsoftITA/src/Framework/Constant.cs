/*
 * Integer codes for license kinds, width modes and layout element kinds; values are explicit, so
 * reordering members does not change the stored numbers.
 */
namespace Dynamsoft.ITA.Framework
{
    public enum EnumLicense
    {
        enumTrial = 0, 
        enumNamedUser = 1,             
	    enumCustomerUser = 2,		
	    enumMaintenance = 3,		
	    enumSite = 4,
        enumFloatingUser = 5
    }

    public  enum EnumWidthType
    {
         enumAbosolute = 0,
         enumRelative = 1,
         enumNone = 2
    }
    public enum EnumLayoutControlType
    {
        enumDefault = 0,
        enumGroup = 1,
        enumTabGroup = 2,
        enumSplitter = 3,
        enumControl = 4,
        enumColumn = 5,
        enumTab = 6,
        enumForm =7
    }
}
