/*
 * Holds shared static data and one debug helper for scene scripts. Three tables give local
 * position, rotation and scale for upgrade items at the top, middle and bottom of each of seven
 * trucks, keyed by truck name and item number. Callers read the tables directly; nothing here
 * searches them. The helper shows a message on a text element under the scene's UI object, and an
 * enum names nine cities with consecutive integer values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using UnityEngine.EventSystems;

/// <summary>
/// Deriving from MonoBehaviour lets this be attached to objects, but every member shown is static
/// or nested, so none of it needs an instance.
/// </summary>
public class Custom : MonoBehaviour
{
	/// <summary>
	/// Overwrites rather than appends, so only the latest message stays visible. It needs an active
	/// object named "UI" with a child "debug" that has a Text component. If either is missing, the
	/// chained calls throw a NullReferenceException instead of failing quietly.
	/// </summary>
	public static void Debug (String s) // DEBUGs
	{
		// GameObject.Find only finds active objects, but Transform.Find also finds inactive
		// children. So the "debug" child can start hidden and still be found and switched on here,
		// while "UI" itself must already be active.
		GameObject.Find ("UI").transform.Find ("debug").gameObject.SetActive (true);
		// The lookup is repeated rather than cached, so each call searches the scene twice. This
		// works even if the UI hierarchy is rebuilt between calls.
		GameObject.Find ("UI").transform.Find ("debug").GetComponent<Text> ().text = s;
	}

	/// <summary>
	/// The values run from Berlin = 0 to Vienna = 8 with no gaps, so an int in 0..8 casts to a
	/// named member; any other int gives an unnamed value.
	/// </summary>
	public enum Cities
	{
		/// <summary>
		/// Only the first value is explicit; each later name is one more than the one before, so
		/// Leipzig is 2 and Munich is 5. Inserting or reordering names shifts every later value.
		/// </summary>
		Berlin = 0, Bremen, Leipzig, Frankfurt, Prague, Munich, Milan, Venice, Vienna
	}

	/// <summary>
	/// Each table row describes one item variant for one truck. The identity of a row is the
	/// (truck, item) pair; its place in the array is not its identity.
	/// </summary>
	public class UpgradePos
	{
		/// <summary>
		/// Compared as text, so a caller's truck name must match the table spelling exactly,
		/// including capitals.
		/// </summary>
		public string truck;
		/// <summary>
		/// Item numbers start at 1 within each truck, not 0. A row's array index therefore differs
		/// from its item number; for example, the second truck's item 1 is at index 2 in the top
		/// table.
		/// </summary>
		public int item;
		/// <summary>
		/// All three vectors are plain values set once in the tables; the values suggest local
		/// placement relative to a truck part.
		/// </summary>
		public Vector3 pos;
		/// <summary>
		/// The rotations are three angles with values such as 90, 180 and -85.755, which fit
		/// degrees.
		/// </summary>
		public Vector3 rot;
		/// <summary>
		/// Scale is often non-uniform; for example, some bottom items stretch z to about 0.76 while
		/// x and y stay near 0.42.
		/// </summary>
		public Vector3 scale;
	}
	/// <summary>
	/// Top slots have items 1 and 2 for each of the seven trucks, 14 rows in all. Each truck's item
	/// 2 is usually item 1 turned 180 degrees on one axis and nudged slightly. A lookup for item 3
	/// in this table finds nothing.
	/// </summary>
	public static UpgradePos[] TopItemsPos = new UpgradePos[] { new UpgradePos { truck = "Volvo", item = 1, pos = new Vector3 (-0.013f, 2.593f, 2.47f), rot = new Vector3 (0f, 0f, 0f), scale = new Vector3 (0.3938006f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Volvo", item = 2, pos = new Vector3 (-0.013f, 2.66f, 2.53f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.3938006f, 0.4525122f, 0.4525122f) },

		new UpgradePos { truck = "Renault", item = 1, pos = new Vector3 (-0.004f, -0.797f, 0.779f), rot = new Vector3 (90f, 0f, 0f), scale = new Vector3 (0.4251617f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Renault", item = 2, pos = new Vector3 (-0.004f, -0.844f, 0.821f), rot = new Vector3 (90f, 180f, 0f), scale = new Vector3 (0.4251617f, 0.4525122f, 0.4525122f) },

		new UpgradePos { truck = "Daf", item = 1, pos = new Vector3 (-0.004f, -0.606f, 1.277f), rot = new Vector3 (90f, 0f, 0f), scale = new Vector3 (0.3940265f, 0.4107178f, 0.4107178f) },
		new UpgradePos { truck = "Daf", item = 2, pos = new Vector3 (-0.004f, -0.661f, 1.304f), rot = new Vector3 (90f, 180f, 0f), scale = new Vector3 (0.3940265f, 0.4107178f, 0.4107178f) },

		new UpgradePos { truck = "Iveco", item = 1, pos = new Vector3 (-0.004f, -0.661f, 0.671f), rot = new Vector3 (90f, 0f, 0f), scale = new Vector3 (0.4100417f, 0.4274114f, 0.4274114f) },
		new UpgradePos { truck = "Iveco", item = 2, pos = new Vector3 (-0.004f, -0.635f, 0.788f), rot = new Vector3 (90f, 0f, 180f), scale = new Vector3 (0.4271807f, 0.4452764f, 0.4452764f) },

		new UpgradePos { truck = "Ford", item = 1, pos = new Vector3 (-0.004f, -0.608f, 0.924f), rot = new Vector3 (90f, 0f, 0f), scale = new Vector3 (0.3843321f, 0.4006127f, 0.4006127f) },
		new UpgradePos { truck = "Ford", item = 2, pos = new Vector3 (-0.004f, -0.593f, 0.969f), rot = new Vector3 (90f, 0f, 180f), scale = new Vector3 (0.3887345f, 0.4052016f, 0.4052016f) },

		new UpgradePos { truck = "Mercedes", item = 1, pos = new Vector3 (0f, 1.149f, 0.514f), rot = new Vector3 (0f, 0f, 0f), scale = new Vector3 (0.3938006f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Mercedes", item = 2, pos = new Vector3 (0f, 1.247f, 0.563f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.3780486f, 0.4344117f, 0.4344117f) },

		new UpgradePos { truck = "Scania", item = 1, pos = new Vector3 (0f, 0.956f, 0.715f), rot = new Vector3 (0f, 0f, 0f), scale = new Vector3 (0.4036791f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Scania", item = 2, pos = new Vector3 (0f, 0.992f, 0.732f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4200032f, 0.4785291f, 0.4785291f) } };
	/// <summary>
	/// Middle slots have three items for the first two trucks and two for the other five, 16 rows
	/// in all. A caller must therefore not assume every truck has the same item count here; asking
	/// for item 3 on the later trucks finds no row.
	/// </summary>
	public static UpgradePos[] MiddleItemsPos = new UpgradePos[] { new UpgradePos { truck = "Volvo", item = 1, pos = new Vector3 (0f, 0.356f, 3.128f), rot = new Vector3 (-85.755f, 0f, 180f), scale = new Vector3 (0.4525122f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Volvo", item = 2, pos = new Vector3 (0f, 0.531f, 3.11f), rot = new Vector3 (-87.006f, 0f, 180f), scale = new Vector3 (0.414732f, 0.414732f, 0.414732f) },
		new UpgradePos { truck = "Volvo", item = 3, pos = new Vector3 (0.64168f, 0.461f, 1.3107f), rot = new Vector3 (0f, -180f, 0f), scale = new Vector3 (0.3587642f, 0.4172243f, 0.4172243f) },

		new UpgradePos { truck = "Renault", item = 1, pos = new Vector3 (0f, 0.681f, 2.94f), rot = new Vector3 (-85.85101f, 0f, 180f), scale = new Vector3 (0.4525122f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Renault", item = 2, pos = new Vector3 (0f, 0.877f, 2.94f), rot = new Vector3 (-87.553f, 0f, 180f), scale = new Vector3 (0.4525122f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Renault", item = 3, pos = new Vector3 (0.64168f, 0.343f, 1.3107f), rot = new Vector3 (0f, -180f, 0f), scale = new Vector3 (0.3587642f, 0.4172243f, 0.4172243f) },

		new UpgradePos { truck = "Daf", item = 1, pos = new Vector3 (0f, 0.68f, 3.128f), rot = new Vector3 (-85.755f, 0f, 180f), scale = new Vector3 (0.4525122f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Daf", item = 2, pos = new Vector3 (0f, 0.697f, 3.11f), rot = new Vector3 (-87.006f, 0f, 180f), scale = new Vector3 (0.414732f, 0.414732f, 0.414732f) },

		new UpgradePos { truck = "Iveco", item = 1, pos = new Vector3 (0f, 0.68f, 3.385f), rot = new Vector3 (-86.86f, 0f, 180f), scale = new Vector3 (0.4525122f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Iveco", item = 2, pos = new Vector3 (0f, 0.697f, 3.358f), rot = new Vector3 (-87.006f, 0f, 180f), scale = new Vector3 (0.414732f, 0.414732f, 0.414732f) },

		new UpgradePos { truck = "Ford", item = 1, pos = new Vector3 (0f, 0.548f, 3.365f), rot = new Vector3 (-86.86f, 0f, 180f), scale = new Vector3 (0.4525122f, 0.4525122f, 0.4525122f) },
		new UpgradePos { truck = "Ford", item = 2, pos = new Vector3 (0f, 0.593f, 3.353f), rot = new Vector3 (-87.006f, 0f, 180f), scale = new Vector3 (0.414732f, 0.414732f, 0.414732f) },

		new UpgradePos { truck = "Mercedes", item = 1, pos = new Vector3 (0f, 0.735f, 3.089f), rot = new Vector3 (-93.384f, 180f, 0f), scale = new Vector3 (0.3843321f, 0.4006127f, 0.4006127f) },
		new UpgradePos { truck = "Mercedes", item = 2, pos = new Vector3 (0f, 0.735f, 3.089f), rot = new Vector3 (-93.384f, 180f, 0f), scale = new Vector3 (0.3843321f, 0.4006127f, 0.4006127f) },

		new UpgradePos { truck = "Scania", item = 1, pos = new Vector3 (0f, 0.735f, 3.148f), rot = new Vector3 (-88.207f, -180f, 0f), scale = new Vector3 (0.3843321f, 0.4006127f, 0.4006127f) },
		new UpgradePos { truck = "Scania", item = 2, pos = new Vector3 (0f, 0.735f, 3.127f), rot = new Vector3 (-90.68f, -180f, 0f), scale = new Vector3 (0.3843321f, 0.4006127f, 0.4006127f) } };
	/// <summary>
	/// Bottom slots have items 1 to 3 for all seven trucks, 21 rows, grouped by truck in the same
	/// order as the other tables. Item 1 is mostly tilted near -90 degrees on x. Items 2 and 3 are
	/// turned 180 degrees on z and use a longer z scale.
	/// </summary>
	public static UpgradePos[] BottomItemsPos = new UpgradePos[] {	new UpgradePos { truck = "Volvo", item = 1, pos = new Vector3 (-0.012f, -0.322f, 2.727f), rot = new Vector3 (-85.755f, 0f, 180f), scale = new Vector3 (0.4197269f, 0.4525122f, 0.4525122f)},
		new UpgradePos { truck = "Volvo", item = 2, pos = new Vector3 (-0.013f, -0.343f, 2.475f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4342152f, 0.414732f, 0.7637316f)},
		new UpgradePos { truck = "Volvo", item = 3, pos = new Vector3 (-0.013f, -0.343f, 2.512f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4342152f, 0.414732f, 0.7637316f)},

		new UpgradePos { truck = "Renault", item = 1, pos = new Vector3 (-0.04f, -0.283f, 2.636f), rot = new Vector3 (-85.755f, 0f, 180f), scale = new Vector3 (0.46147f, 0.241523f, 0.4525122f)},
		new UpgradePos { truck = "Renault", item = 2, pos = new Vector3 (-0.025f, -0.257f, 2.526f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4602681f, 0.4396159f, 0.4637209f)},
		new UpgradePos { truck = "Renault", item = 3, pos = new Vector3 (-0.025f, -0.211f, 2.563f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4602681f, 0.4396159f, 0.4637209f)},

		new UpgradePos { truck = "Daf", item = 1, pos = new Vector3 (-0.003f, -0.219f, 2.729f), rot = new Vector3 (-88.832f, 0f, 180f), scale = new Vector3 (0.4366862f, 0.3703886f, 0.4525122f)},
		new UpgradePos { truck = "Daf", item = 2, pos = new Vector3 (-0.013f, -0.224f, 2.475f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4342152f, 0.414732f, 0.7637316f)},
		new UpgradePos { truck = "Daf", item = 3, pos = new Vector3 (-0.013f, -0.245f, 2.512f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4342152f, 0.414732f, 0.7637316f)},

		new UpgradePos { truck = "Iveco", item = 1, pos = new Vector3 (-0.003f, -0.276f, 2.949f), rot = new Vector3 (-88.832f, 0f, 180f), scale = new Vector3 (0.4500372f, 0.3703886f, 0.4525122f)},
		new UpgradePos { truck = "Iveco", item = 2, pos = new Vector3 (-0.013f, -0.272f, 2.711f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4664843f, 0.414732f, 0.7637316f)},
		new UpgradePos { truck = "Iveco", item = 3, pos = new Vector3 (-0.013f, -0.251f, 2.773f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.462579f, 0.414732f, 0.7637316f)},

		new UpgradePos { truck = "Ford", item = 1, pos = new Vector3 (-0.003f, -0.317f, 2.883f), rot = new Vector3 (-88.832f, 0f, 180f), scale = new Vector3 (0.4682405f, 0.4356198f, 0.4800702f)},
		new UpgradePos { truck = "Ford", item = 2, pos = new Vector3 (-0.013f, -0.325f, 2.695f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4793704f, 0.4230267f, 0.7790062f)},
		new UpgradePos { truck = "Ford", item = 3, pos = new Vector3 (-0.013f, -0.294f, 2.81f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4690492f, 0.4579231f, 0.6577144f)},

		new UpgradePos { truck = "Mercedes", item = 1, pos = new Vector3 (0f, -0.188f, 2.679f), rot = new Vector3 (-88.832f, 0f, 180f), scale = new Vector3 (0.423035f, 0.3481652f, 0.4253614f)},
		new UpgradePos { truck = "Mercedes", item = 2, pos = new Vector3 (0f, -0.218f, 2.564f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.423035f, 0.3481652f, 0.5323175f)},
		new UpgradePos { truck = "Mercedes", item = 3, pos = new Vector3 (0f, -0.219f, 2.546f), rot = new Vector3 (3.048f, 0f, 180f), scale = new Vector3 (0.423035f, 0.3481652f, 0.6155945f)},

		new UpgradePos { truck = "Scania", item = 1, pos = new Vector3 (0f, -0.241f, 2.834f), rot = new Vector3 (-90.715f, 0f, 180f), scale = new Vector3 (0.4314957f, 0.3551285f, 0.4338686f)},
		new UpgradePos { truck = "Scania", item = 2, pos = new Vector3 (0f, -0.276f, 2.686f), rot = new Vector3 (-1.599f, 0f, 180f), scale = new Vector3 (0.4409923f, 0.3481652f, 0.5686393f)},
		new UpgradePos { truck = "Scania", item = 3, pos = new Vector3 (0f, -0.254f, 2.676f), rot = new Vector3 (0f, 0f, 180f), scale = new Vector3 (0.4360654f, 0.3481652f, 0.6155945f)} };
}
