/*
 * Maps a game mode to the integer part of the square root of 16 for modes 2 and 3, or of 64
 * otherwise.
 */
using UnityEngine;
public class DNSChecker : MonoBehaviour {

	public DNSChecker(){
	}


	public static int CheckDNS(int gameMode){
		switch(gameMode){
		case 0:
			return (int)Mathf.Pow(64, 0.5f);
		case 1:
			return (int)Mathf.Pow(64, 0.5f);
		case 2:
			return (int)Mathf.Pow(16, 0.5f);
		case 3:
			return (int)Mathf.Pow(16, 0.5f);
		case 4:
			return (int)Mathf.Pow(64, 0.5f);
		// Any mode not listed above, negative values included, gets the same result as mode 0.
		default:
			return (int)Mathf.Pow(64, 0.5f);
		}
	}

}
