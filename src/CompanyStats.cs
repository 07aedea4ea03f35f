/*
 * Fills a company summary panel whenever it is enabled. It counts owned trucks and trailers from
 * saved purchase flags, then copies the player name and the job, money, distance and level figures
 * from Prefs into child Text elements found by fixed paths.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanyStats : MonoBehaviour
{
	void OnEnable()
	{
		int Trucks = 0;
		int Trailers = 0;
		string[] AllTrucks = new string[7] { "Renault", "Daf", "Iveco", "Volvo", "Ford", "Mercedes", "Scania" };
		string[] AllTrailers = new string[12] { "CurtainSide", "Container", "FoodTank", "CementTank",
												"Refrigerated", "Woods", "FlatBed", "CarTransporter",
												"OpenTop", "Gooseneck", "Tipper", "Overweight"
											  };

		foreach (string tr in AllTrucks)
		{
			if (Prefs.GetTruckBought(tr))
			{
				Trucks += 1;
			}
		}

		foreach (string tr in AllTrailers)
		{
			// Trailers go through the same GetTruckBought lookup as trucks, keyed by trailer name.
			if (Prefs.GetTruckBought(tr))
			{
				Trailers += 1;
			}
		}

		transform.Find("Content/Name").GetComponent<Text>().text = Prefs.Player;

		// Shows owned over total, so 3 bought of the 7 listed names gives "3/7". Totals follow the
		// array lengths.
		transform.Find("Content/Vals/TrucksVal").GetComponent<Text>().text = Trucks + "/" + AllTrucks.Length;
		transform.Find("Content/Vals/TrailersVal").GetComponent<Text>().text = Trailers + "/" + AllTrailers.Length;
		transform.Find("Content/Vals/JobsVal").GetComponent<Text>().text = Prefs.CompetedJobs.ToString();
		transform.Find("Content/Vals/MoneyEarnedVal").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.MoneyEarnt);
		transform.Find("Content/Vals/MoneySpentVal").GetComponent<Text>().text = TsTools.MoneyStr(Prefs.MoneySpent);
		transform.Find("Content/Vals/DistanceDrivenVal").GetComponent<Text>().text = TsTools.NumberStr(Prefs.DistanceDriven) + " KM";
		transform.Find("Content/Xp").GetComponent<Text>().text = Prefs.Xp + " / " + Prefs.XpToLevelUp + " XP";
		transform.Find("Content/Lvl").GetComponent<Text>().text = "Lvl " + Prefs.Level;
	}
}
