using UnityEngine;

public class BlockProperties : MonoBehaviour {
	public int SpriteId; //index of the candy in GameManager.Candies
	private const float SqueezedScale = 0.9f;

	//while the figure is held
	public void Squeeze(){
		this.transform.localScale = new Vector3(SqueezedScale, SqueezedScale, 1f);
	}

	public void Restore(){
		this.transform.localScale = Vector3.one;
	}
}
