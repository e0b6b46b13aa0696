// Stand-in for Loom (the main-thread dispatcher script): Loom.Current creates the object named "Loom" that holds
// it. The game only keeps it across scene loads and queues no work on it.
using UnityEngine;

public class Loom : MonoBehaviour
{
	private static Loom s_current;

	public static Loom Current
	{
		get
		{
			if (s_current == null)
			{
				s_current = new GameObject("Loom").AddComponent<Loom>();
			}
			return s_current;
		}
	}
}
