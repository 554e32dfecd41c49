/*
 * Each frame, Unity's Update logs count warnings, numbered from zero.
 */
using UnityEngine;
public class Lagger : MonoBehaviour {

	public int count=1;
	public Lagger(){

	}

	void Update(){
		// Zero or negative count logs nothing.
		if(count>0){
			for(var i = 0;i<count; i++){
				Debug.LogWarning(i);
			}
		}
	}
}
