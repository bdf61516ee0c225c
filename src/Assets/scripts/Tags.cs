/*
 * Holds tag names as public string constants; nothing here changes at run time.
 */
using UnityEngine;

public class Tags : MonoBehaviour {

	public const string PLAYER = "Player";
	public const string CAMERA = "Camera";
	public const string COIN = "Coin";
	public const string POT = "Pot";
	public const string WEAPON = "Weapon";
	public const string BAT_PICKUP = "BatPickup";

}
