/*
 * Formats money and numbers as strings and gives the experience points needed to level up.
 */
using UnityEngine;

public class TsTools : MonoBehaviour {

	public static string MoneyStr(float val, bool? showDecimal = null){
		bool b = true;

		if (val == 0) {
			return "€ 0,00";
		}

		// Only an explicit true shows decimals.
		if (showDecimal == b) {
			return "€ "+string.Format("{0:n}", val);
		} else {
			return "€ "+string.Format("{0:#,0}", val);
		}
	}

	public static string NumberStr(float val){

		if (val == 0) {
			return "0,00";
		}

		return string.Format("{0:#,0}", val);
	}

	public static int XpToLevelUp(int lvl){
		// Level 1 needs 1000, and each higher level needs 200 more, so level 3 needs 1400.
		return 1000+(lvl-1)*200;
	}

}
