using UnityEngine;

/*	
 *	LoadContainer class. Dynamically loaded prefabs need to
 * 	not be destroyed when the functions that transition levels
 * 	return. To make it easier to get at dynamically loaded
 * 	'singleton' like data, simply store the data in a prefab 
 * 	instantiate that does not destroy on load and manager 
 *	the data using simple AddData and GetData commands.
 *
 * 	It's a good idea to instantiate a LoadContainer prefab
 * 	instance per each dynamically loading system e.g. you
 * 	don't want two party member data systems overwriting
 * 	each other, so each should manage its own data and
 * 	attach themselves via the ledge DontDestroyOnLoad 
 * 	to the _PermanentContainer gameObject.
 */
public class LoadContainer : MonoBehaviour {

	// For debugging
	public	string name {
		get {
			return data.name;
		}
	}

	[SerializeField] private GameObject	data;

	/*
	 *	Store the data that should survive level transitions.
	 */
	public void AddData (GameObject data) {
		// Only one object is held; a second AddData replaces the first.
		this.data	= data;
	}

	/*
	 * 	Return the stored data.
	 */
	public GameObject GetData () {
		return data;
	}

}
