/*
 * An item with two standing points along its top. The points are defaulted from the sprite region
 * and mirrored on flip. It draws at sorting order 3 and keeps a collider at least 0.75 units tall,
 * and a tap only records the cursor position.
 */
using UnityEngine;
using data;
using util;
using manager;

namespace item {
	public class StickerItem : ItemController {
		private static readonly float STICKER_HEIGHT = 0.75f;

		public override void flip (bool isFlip)
		{
			if(isFlip == isFlipped)	return;
			
			// Mirrors each point across the sprite width with x' = offset + width - (x - offset),
			// so with offset 0 and width 2, x 0.5 becomes 1.5. The early return keeps a repeated
			// call from mirroring twice.
			standingPoint1 = new Vector2(curRegion.offset.x + curRegion.sprite.bounds.size.x - (standingPoint1.x - curRegion.offset.x), standingPoint1.y);
			standingPoint2 = new Vector2(curRegion.offset.x + curRegion.sprite.bounds.size.x - (standingPoint2.x - curRegion.offset.x), standingPoint2.y);
			
			base.flip(isFlip);
		}
		
		public override void initItemSettings ()
		{
			base.initItemSettings ();
			// float.MinValue marks a point the base settings left unset. The defaults are the
			// region's left edge at packed height and a point one packed width to its right.
			if(standingPoint1.x == float.MinValue){
				standingPoint1 = new Vector2(curRegion.offset.x , 
					curRegion.packedWH.y);
			}
			if(standingPoint2.x == float.MinValue){
				standingPoint2 = new Vector2(
					standingPoint1.x + curRegion.packedWH.x, 
					standingPoint1.y);
			}
			
			if(spriteRenderer != null){
				spriteRenderer.sortingOrder = 3;
			}
		}
		
		public override void Interact ()
		{
			cursorPosition = Util.GetWorldPositionOnPlane(Input.mousePosition, 0.0f);
		}
		
		public override void Start ()
		{
			base.Start ();
			BoxCollider2D collider = gameObject.GetComponent<BoxCollider2D>();
			if(collider != null){
				if(collider.size.y < STICKER_HEIGHT){
					collider.size = new Vector2(collider.size.x, STICKER_HEIGHT);
				}	
			}
		}
		
		public override void Update ()
		{
			base.Update ();
		}
	}
}
