using UnityEngine;

namespace EpicToonFX
{
	public class ETFXLightFade : MonoBehaviour
	{

		[Header("Seconds to dim the light")]
		public float life = .2f;
		public bool killAfterLife = true;		//Should the light be destroyed after it's faded away?
		private Light li; 						//Reference on the object's light
		private float initIntensity;			//The light's initial intensity
		
		void Start () 
		{
			//Init for initial intensity and life of the light object.
			if(GetComponent<Light>())
			{
				li = GetComponent<Light>();
				initIntensity = li.intensity;
			}
			else
			{
				print("No light object found on " + gameObject.name);
			}
		}
		// Update is called once per frame
		void Update ()
		{
			if(GetComponent<Light>())
			{
				//Dim the light
				li.intensity -= initIntensity * (Time.deltaTime/life);
				//if killAfterLife is set, destroy the light
				if(killAfterLife && li.intensity<=0)
				{
					// Only the Light is removed; afterwards the GetComponent check fails and
					// dimming stops.
					Destroy(GetComponent<Light>());
				}
			}
		}
	}
}
