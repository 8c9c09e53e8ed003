/*
 * Shared colour constants. Each channel is given as a 0–255 value divided by 255, and alpha
 * defaults to 1. The fields are static and not readonly, so any code can reassign them.
 */
using System.Xml.Serialization;

using UnityEngine;

public class ColorDefine {
	
	public static Color myWhiteColor = new Color(1.0f,1.0f,1.0f);
	public static Color myRedColor = new Color(1.0f,0.0f,0.0f);
	public static Color myBlueColor = new Color(34.0f/255.0f,0.0f/255.0f,255.0f/255.0f);
	public static Color myYellowColor = new Color(255.0f/255.0f,251.0f/255.0f,0.0f/255.0f);
	public static Color myOrangeColor = new Color(255.0f/255.0f,112.0f/255.0f,0.0f/255.0f);
	public static Color myGreenColor  = new Color(0.0f/255.0f,255.0f/255.0f,70.0f/255.0f);
	public static Color myPurpleColor  = new Color(237.0f/255.0f,0.0f/255.0f,255.0f/255.0f);

}
