/*
 * Converts a length in feet to the selected unit, scaling by Stopa only for metres.
 */
namespace CaveExplorer3
{
    partial class Form1 : System.Windows.Forms.Form
    {
	    private float FeetsToUnits(float f)
	    {
	        switch (SelUnit)
	        {
		    case SelUnitMetry:
			    return f * Stopa;
		    case SelUnitStopy:
			    return f;
		    default:
			    return f;
	        }
	    }
    }
}
