/*
 * A grid cell saves its starting sprite at Awake as its empty look and keeps a reserved candy
 * sprite and id; Highlight shows that sprite at half alpha, and OccupyBlock shows it fully and
 * keeps its id.
 */
using UnityEngine;

//A cell of the grid: its SpriteRenderer shows the empty cell, or the candy that takes it.
public class MapBlock : MonoBehaviour {
	public bool Occupied = false;
	public int SpriteId;
	private Sprite _EmptySprite, _ReservedSprite;
	private int _ReservedId;
	private SpriteRenderer _Renderer;

	void Awake(){
		this._Renderer = GetComponent<SpriteRenderer>();
		this._EmptySprite = this._Renderer.sprite;
	}

	public void ReserveBlock(Sprite sprite, int id){
		this._ReservedSprite = sprite;
		this._ReservedId = id;
	}

	public void Highlight(){
		ShowSprite(this._ReservedSprite, 0.5f);
	}

	public void Unhighlight(){
		ShowSprite(this._EmptySprite, 1f);
	}

	public void OccupyBlock(){
		this.Occupied = true;
		this.SpriteId = this._ReservedId;
		ShowSprite(this._ReservedSprite, 1f);
	}

	/// <summary>
	/// This resets the look but leaves Occupied set; FreeBlock clears it.
	/// </summary>
	public void DestroyBlock(){
		ShowSprite(this._EmptySprite, 1f);
	}

	public void FreeBlock(){
		this.Occupied = false;
	}

	void ShowSprite(Sprite sprite, float alpha){
		this._Renderer.sprite = sprite;
		this._Renderer.color = new Color(1f, 1f, 1f, alpha);
	}
}
