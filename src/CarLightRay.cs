/*
 * Eases a car body's shader light intensity between shadow, normal and lamp levels. Each frame
 * LaunchRay chooses a target level, using a vertical linecast against lamp layers and a raycast
 * toward the scene light. InterpolateCarLight then damps the material's _LightIntensity toward
 * that target, faster at higher forward speed. The current value is read back from the material
 * every frame, so the material itself holds the shared state.
 */
using UnityEngine;

public class CarLightRay : MonoBehaviour {

	public Transform rayOrigin;
	public float rayDistance;
	public LayerMask layerMask;
	
	private Light light;
	private CarVisuals carVisuals;
	private bool darkenCar;
	private bool lightCar;
	private float interpolationParam;
	private bool underLampLight;
	private float objetiveLightValue = 1f;
	public float onShadowValue = 0.3f;
	public float onLampValue = 1.4f;
	public float referenceLightValue = 1f;
	
	private float speedInterpolation = 3f;
	public LayerMask lampsLayerMask;
	public float lampStartOffset = -5f;
	public float lampRayDistance = 5f;
	
	private float lightValue = 1f;
	
	private CarLightState LightState;
	
	private float speedInterpolationMin = 0.1f;
	private float speedInterpolationMax = 0.33f;
	
	private const float LIGHT_INTERPOLATION_OFFSET = 0.05f;
	
	private float MinSpeedMS = 0.277778f;
	private float MaxSpeedMS = 33.3333f;

	// Use this for initialization
	void Start () {
		objetiveLightValue = referenceLightValue;
		// The default lamp mask is the "LampLight" layer's bit; layers can't be looked up in a field
		// initializer.
		if (lampsLayerMask == 0)
		{
			lampsLayerMask = 1 << LayerMask.NameToLayer("LampLight");
		}
		// The rays use the first Light that FindObjectOfType returns and point against its forward
		// direction, toward that light.
		light = FindObjectOfType<Light>();
		carVisuals = GetComponentInParent<CarVisuals>();
	}
	
	// Update is called once per frame
	void Update () {
	
		lightValue = carVisuals.Body.renderer.material.GetFloat("_LightIntensity");
		LaunchRay();
		InterpolateCarLight( Time.deltaTime);
	}
	
	void InterpolateCarLight (float deltaTime) {
		
		float forwardSpeed = Vector3.Dot(GetComponentInParent<CarControl>().rigidbody.velocity, GetComponentInParent<CarControl>().transform.forward);
		
		// Worked example: at 16.67 m/s the factor is 16.67 / 33.33 * 0.33 ≈ 0.165. At or above
		// MaxSpeedMS, and at exactly 0.5, it stays 0.33, while below 0.5 (reversing too) it is
		// 0.1. With deltaTime 0.02 the smooth time is 0.2 s at a standstill but about 0.06 s at
		// top speed, so a fast car adapts sooner.
		float CurrentSpeedInterpolation = speedInterpolationMax;  
		
		if( forwardSpeed < MaxSpeedMS && forwardSpeed > 0.5f){
			CurrentSpeedInterpolation = 
				Mathf.Abs(forwardSpeed / MaxSpeedMS) * speedInterpolationMax;
		}
		else if( forwardSpeed < 0.5f){
			CurrentSpeedInterpolation = speedInterpolationMin;
		}
		
		lightValue = Mathf.SmoothDamp(lightValue, objetiveLightValue, ref interpolationParam, Time.deltaTime / CurrentSpeedInterpolation);
		carVisuals.Body.renderer.material.SetFloat("_LightIntensity",lightValue);
		
		// Between the two thresholds LightState keeps its previous value.
		if(lightValue <=  onShadowValue ) {
			LightState = CarLightState.shadow;
		}
		else if (lightValue >= referenceLightValue ) {
			LightState = CarLightState.light;
		}
	}
	
	void LaunchRay ()
	{
		RaycastHit hit;
            
		Ray ray = new Ray(rayOrigin.position,-light.transform.forward);
			
		
        Debug.DrawRay(ray.origin,-light.transform.forward * rayDistance, Color.blue);
		Debug.DrawLine(rayOrigin.transform.position + (Vector3.up * lampStartOffset), rayOrigin.transform.position + (Vector3.up * lampRayDistance), Color.green);
		
		
		
		// The lamp test has priority over the shadow test. It checks a vertical segment from
		// lampStartOffset (default -5) to lampRayDistance (default 5) above rayOrigin.
		if (Physics.Linecast(rayOrigin.transform.position + (Vector3.up * lampStartOffset), rayOrigin.transform.position + (Vector3.up * lampRayDistance), (int)lampsLayerMask))
		{
			if (objetiveLightValue <= onLampValue ) {
				objetiveLightValue = onLampValue;
			}
		}
		else if(Physics.Raycast(ray, out hit, rayDistance, (int)layerMask))
		{
			// The target switches to shadow only from the reference level or above, which includes
			// the lamp level.
			if (objetiveLightValue >= referenceLightValue ) {
				objetiveLightValue = onShadowValue;
			}
		}
		else
		{
			// The target returns to the reference only from the shadow or lamp level, so a
			// mid-transition target is left unchanged.
			if (objetiveLightValue <= onShadowValue ||
				objetiveLightValue >= onLampValue) {
				objetiveLightValue = referenceLightValue;
			}
		}
	}
	
	public enum CarLightState {
		light,
		shadow
	}
}
