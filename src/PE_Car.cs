/*
 * Applies a car's saved look. On wake it caches the controller, loads per-car ids from PlayerPrefs
 * and repaints whichever of body, glass and wheels are flagged customizable. It then finds the
 * trailer's ramp and floor collider when a trailer is set. Colours are stored as hex strings and
 * applied as 1x1 textures or as a material colour, and the wheel id picks which child mesh each of
 * the four PE_CarWheel objects shows.
 */
using UnityEngine;
using System.Globalization;

[DisallowMultipleComponent]
public class PE_Car : MonoBehaviour {

    // Car ID
    public int CarID = 0;

    // Trailer
    public Transform Trailer;
	
	// Car Customization
	public bool Customizable_Wheels = false;
	public bool Customizable_Paint = false;
	public bool Customizable_Glass = false;
	public PE_CarWheel Wheel_FL = null;
	public PE_CarWheel Wheel_FR = null;
	public PE_CarWheel Wheel_RL = null;
	public PE_CarWheel Wheel_RR = null;
	public GameObject CarBody = null;
	public int BodyMaterialIndex = 0;
	public int GlassMaterialIndex = 0;
	public int ID_Wheels = 0;
	public int ID_Decals = 0;
	public string ID_WheelColor = "";
	public string ID_Body = "";
	public string ID_Glass = "";
	
	// Price
	public int CarPrice = 0;
	
	/// <summary>
	/// True applies the body colour as a one-pixel texture; false sets the material colour instead.
	/// </summary>
	public bool UsePaintPixeltexture = true;
	
	// Non-editable
	[HideInInspector] public RCC_CarControllerV3 CarController = null;
	
	[HideInInspector] public GameObject TrailerRamp;
	[HideInInspector] public GameObject TrailerFloorCollider;

	// At the wake
	void Awake () 
	{
		CarController = GetComponent<RCC_CarControllerV3>();
		ResetCustomizations();
		
		if (Trailer != null)
		{
			// Transform.Find returns null for a missing child, so .gameObject throws unless the
			// trailer has children with exactly these names.
			TrailerRamp = Trailer.Find("TrailerRamp").gameObject;
			TrailerFloorCollider = Trailer.Find("TrailerFloorCollider").gameObject;
		}
		
		Debug.Log(TrailerRamp + transform.name);
	}

	// Customize car
	public void CustomizeCar () 
	{
		// Paint
		if (Customizable_Paint == true)
		{
			if (UsePaintPixeltexture == true)
			{
				// A 1x1 texture samples the same colour at every UV, so the whole material is
				// tinted evenly; reading materials gives this renderer its own material copies.
				Texture2D Tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
				Tex.SetPixel(0, 0, HexToColor(ID_Body) );
				Tex.Apply();
				CarBody.GetComponent<MeshRenderer>().materials[BodyMaterialIndex].mainTexture = Tex;
			}
			else
				CarBody.GetComponent<MeshRenderer>().materials[BodyMaterialIndex].color = HexToColor(ID_Body);
		}
		
		// Glass
		if (Customizable_Glass == true)
		{
			Texture2D Tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			Tex.SetPixel(0, 0, HexToColor(ID_Glass) );
			Tex.Apply();
			CarBody.GetComponent<MeshRenderer>().materials[GlassMaterialIndex].mainTexture = Tex;
		}
	
		// Wheels
		if (Customizable_Wheels == true)
		{
			Texture2D Tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			Tex.SetPixel(0, 0, HexToColor(ID_WheelColor) );
			// One texture is shared by all four wheels, and ID_Wheels must be a valid index into
			// each wheel's Wheels array.
			Tex.Apply();
			
			// FL
			Wheel_FL.SelectWheel(ID_Wheels);
			Wheel_FL.Wheels[ID_Wheels].GetComponent<MeshRenderer>().materials[0].mainTexture = Tex;
			
			// FR
			Wheel_FR.SelectWheel(ID_Wheels);
			Wheel_FR.Wheels[ID_Wheels].GetComponent<MeshRenderer>().materials[0].mainTexture = Tex;
			
			// RL
			Wheel_RL.SelectWheel(ID_Wheels);
			Wheel_RL.Wheels[ID_Wheels].GetComponent<MeshRenderer>().materials[0].mainTexture = Tex;
			
			// RR
			Wheel_RR.SelectWheel(ID_Wheels);
			Wheel_RR.Wheels[ID_Wheels].GetComponent<MeshRenderer>().materials[0].mainTexture = Tex;
		}
	}

	// Reset car customizations
	public void ResetCustomizations () 
	{
		// Keys follow Car_<CarID>_<part>; for example, CarID 3 reads Car_3_Body, which falls back
		// to "FFFFFFFF" (white) when nothing is saved, while the wheel id falls back to 0.
		ID_Wheels = PlayerPrefs.GetInt("Car_" + CarID + "_Wheels");
		ID_WheelColor = PlayerPrefs.GetString("Car_" + CarID + "_WheelColor", "FFFFFFFF");
		ID_Body = PlayerPrefs.GetString("Car_" + CarID + "_Body", "FFFFFFFF");
		ID_Glass = PlayerPrefs.GetString("Car_" + CarID + "_Glass", "FFFFFFFF");
		ID_Decals = PlayerPrefs.GetInt("Car_" + CarID + "_Decals", 0);
		// Re-applying the loaded ids here means a call puts the car back to its saved look.
		CustomizeCar();
	}
	
	// Dirty way of converting hex (HTML codes) to Color
	Color HexToColor (string hex) 
	{
		// Only the first six hex digits are read as R, G and B, and alpha is fixed at 255;
		// "FF8000FF" gives (255,128,0), and fewer than six characters make Substring throw.
		byte R = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte G = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte B = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color32(R, G, B, 255);
	}
}
