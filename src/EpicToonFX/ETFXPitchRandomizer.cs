/*
 * Multiplies the attached AudioSource pitch once by a random factor; at 10 percent that factor is
 * between 0.9 and 1.1.
 */
using UnityEngine;

namespace EpicToonFX
{
	public class ETFXPitchRandomizer : MonoBehaviour
	{
		public float randomPercent = 10;

		void Start ()
		{
			transform.GetComponent<AudioSource>().pitch *= 1 + Random.Range(-randomPercent/100, randomPercent/100);
		}
	}
}
