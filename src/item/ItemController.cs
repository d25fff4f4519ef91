/*
 * Positions and tints a scene item that either hangs from a top line or stands on a floor polygon,
 * and handles taps and drags on it. initItemSettings reads the item's data and params, then
 * InitItemPosition derives the sprite size, a footprint box near the sprite's base, the fixed
 * world y the item rests at and the depth range zMin..zMax, and finally places it with
 * RepositionItem. Each placement turns the point's height into a depth with Get_Z_By_Y, snaps the
 * y back to itemWorldY, and UpdateColor shades the sprite toward zColor as depth approaches zMax.
 * Floor items are kept inside gameScene.bgBottomCollider by GetClosestPointOnCollider, which
 * intersects lines with the collider's polygon edges. The position is saved in itemData as screen
 * pixels, and a negative coordinate there makes RepositionItem pick a random spot.
 */
using animation;
using data;
using UnityEngine;
using manager;
using System;
using texturePacker;
using System.Collections.Generic;
using util;

namespace item
{
    public class ItemController : AnimationController
    {
        /// <summary>
        /// Set in initItemSettings from the main camera; every placement method reads its lines and
        /// collider, so none of them can run before initItemSettings.
        /// </summary>
        protected GameScene gameScene;
        
        /// <summary>
        /// Defaults only: initItemSettings replaces both with GameScene's near or far limits
        /// depending on isBirdHouse, and the Get_Z_* helpers clamp each computed depth into this
        /// range.
        /// </summary>
        public float zMaxLimit = 25F;
        public float zMinLimit = -8F;
        /// <summary>
        /// cursorPosition is the drag anchor on the world plane; oldPosition is the last saved
        /// screen position that later moves are measured against.
        /// </summary>
        public Vector2 cursorPosition, newPosition, oldPosition, dif;
        public Vector3 v, v1;
        public Vector3 itemPositionOnScreen;
        public Vector2 startScreen, endScreen;
        public Vector2 itemSize, itemBottomSize, itemBottomOffset;
        public bool isPositionChanged, isDraged, isTouchStarted, isTopItem;
        public float longTouchTimer;
        /// <summary>
        /// itemWorldY is the world height the pivot is always kept at; zMax and zMin bound the
        /// depth this item may take and are already clamped to the limits.
        /// </summary>
        public float itemWorldY, zMax, zMin;
        /// <summary>
        /// Normalised depth written by UpdateColor; GetRandomPosition also overwrites it, and
        /// UpdateColor recomputes it afterwards.
        /// </summary>
        public float coef;
        
        /// <summary>
        /// Screen-pixel distance, checked per axis, beyond which a position counts as moved;
        /// compared against WorldToScreenPoint results and the pixel values kept in itemData.
        /// </summary>
        public static readonly float LONG_TOUCH_DELTA = 3F;
        
        /// <summary>
        /// Tint endpoints for UpdateColor: white at zMin, blending toward zColor as depth rises.
        /// </summary>
        public static readonly Color32 zColor = new Color32(40, 80, 100, 255), whiteColor = new Color32(255, 255, 255, 255);

        public float angleCoef = 1f;
        /// <summary>
        /// World-unit height PingPongItem lifts the item by before it bounces back down.
        /// </summary>
        public float pingPong = 1.5F;
        private bool f = true;
        
        public ItemData itemData { get; set; }
        
        public int type { get; set; }
        /// <summary>
        /// standingPoint1 and standingPoint2 are opposite corners of the footprint in sprite-local
        /// units; float.MinValue in x marks them as absent.
        /// </summary>
        public Vector2 standingPoint1 { get; set; }
        public Vector2 standingPoint2 { get; set; }
        public Vector2 fishHousePoint { get; set; }

        public virtual void initItemSettings()
        {
            // Without sprite regions there is nothing to measure, so the item is left
            // unconfigured.
            if (spriteRegions.Count == 0) return;
            initSettings();
            // float.MinValue is the "absent" marker; InitParams overwrites only the points the
            // params supply, and InitItemPosition tests standingPoint1.x for it.
            standingPoint1 = new Vector2(float.MinValue, float.MinValue);
            standingPoint2 = new Vector2(float.MinValue, float.MinValue);
            fishHousePoint = new Vector2(float.MinValue, float.MinValue);
            gameScene = Camera.main.GetComponent<GameScene>();
            zMaxLimit = itemData.isBirdHouse ? GameScene.zMaxNearLimit : GameScene.zMaxLimit;
            zMinLimit = itemData.isBirdHouse ? GameScene.zMinFarLimit : GameScene.zMinLimit;
            type = itemData.itemType;
            // Back walls draw at sorting order 1, below every other item at 2.
            if (type.Equals(ItemData.TYPE_BACKWALL))
                spriteRenderer.sortingOrder = 1;
            else
            {
                if (type.Equals(ItemData.TYPE_TOP))
                    isTopItem = true;
                spriteRenderer.sortingOrder = 2;
            }
            if (itemData.isAnimate || itemData.isTypeProducer)
                play();
            else
                stop();
            // Must run before InitItemPosition, because the standing points it sets decide the
            // footprint.
            ItemsData.ItemParams itemParams = DataManager.GetInstanse().itemsData.GetItemParamsById(itemData.itemId);
            if (itemParams != null)
                InitParams(itemParams);
            // zoomValue is added to both axes before the x result is multiplied by isFlipped; size
            // calculations read the scale through Mathf.Abs, so the sign does not change the
            // measured size.
            transform.localScale = new Vector3(itemData.isFlipped * (transform.localScale.x + itemData.zoomValue), transform.localScale.y + itemData.zoomValue, transform.localScale.z);
            // World points of the bottom-left and top-right screen corners; top items are clamped
            // between their x values when dragged, and endScreen.y feeds their depth range.
            startScreen = Util.GetWorldPositionOnPlane(Vector2.zero);
            endScreen = Util.GetWorldPositionOnPlane(new Vector2(Screen.width, Screen.height));
            // When gameScene.setBgSize is true the item is configured but not placed.
            if (!gameScene.setBgSize)
                InitItemPosition();
        }



        public void PingPongItem()
        {
            // Lifts the item by pingPong, then iTween moves it back down by the same amount with a
            // bounce over one second.
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + pingPong, gameObject.transform.position.z);
            iTween.MoveBy(gameObject, iTween.Hash("y", -pingPong, "easetype", iTween.EaseType.easeOutBounce, "time", 1F));
            
        }
        /// <summary>
        /// Shifts the item so the footprint keeps its world x while its offset is mirrored:
        /// position 10 with offset 1 becomes 12 with offset -1, and the footprint center stays at
        /// 11.
        /// </summary>
        public void FlipItem()
        {
            v1 = transform.position;
            v1.x += 2 * itemBottomOffset.x;
            transform.position = v1;
            itemBottomOffset.x *= -1;
        }
        public void InitItemPosition()
        {
            if (spriteRegions.Count == 0) return;
            // Rendered size in world units: sprite bounds times the absolute scale.
            itemSize = new Vector2(curRegion.sprite.bounds.size.x * Mathf.Abs(transform.localScale.x), curRegion.sprite.bounds.size.y * Mathf.Abs(transform.localScale.y));
            if (isTopItem)
            {
                // Top items hang with their top edge at gameScene.topItemsY, so the pivot sits
                // half a height below it.
                itemWorldY = gameScene.topItemsY - itemSize.y / 2f;
                // For a top item zMin is the depth at which the pivot appears at the top screen
                // edge, and zMax the depth at which its top edge does.
                zMin = Get_Z_By_Y(endScreen.y, zMaxLimit, zMinLimit);
                zMax = Get_Z_FOR_TOP();
            }
            else
            {
                // With no standing points the footprint spans the full width and the bottom fifth
                // of the sprite: a 2 x 5 item gets a 2 x 1 box whose center is 2 below the pivot.
                if (standingPoint1.x == float.MinValue)
                {
                    itemBottomSize = new Vector2(itemSize.x, itemSize.y / 5f);
                    itemBottomOffset = new Vector2(0, -itemSize.y / 2f + itemBottomSize.y / 2);
                }
                else
                {
                    // Standing points are read as distances from the sprite's left and bottom
                    // edges; for a 4 x 6 sprite at scale 1 with points (1, 0.5) and (3, 1.5) the
                    // box is 2 x 1 and its center offset is (0, -2).
                    itemBottomSize = new Vector2(Mathf.Abs(standingPoint1.x - standingPoint2.x) * Mathf.Abs(transform.localScale.x),
                        Mathf.Abs(standingPoint1.y - standingPoint2.y) * Mathf.Abs(transform.localScale.y));
                    itemBottomOffset = new Vector2(
                        -itemSize.x / 2f + (standingPoint1.x < standingPoint2.x ? standingPoint1.x * Mathf.Abs(transform.localScale.x) : standingPoint2.x * Mathf.Abs(transform.localScale.x)) + itemBottomSize.x / 2f,
                        -itemSize.y / 2f + (standingPoint1.y < standingPoint2.y ? standingPoint1.y * Mathf.Abs(transform.localScale.y) : standingPoint2.y * Mathf.Abs(transform.localScale.y)) + itemBottomSize.y / 2f);
                    // Mirrors the horizontal offset together with the sprite's x scale.
                    itemBottomOffset.x *= itemData.isFlipped;
                }
                // Puts the footprint's bottom edge exactly on gameScene.bottomItemsY, since the
                // box center is itemWorldY + offset.y = bottomItemsY + height / 2.
                itemWorldY = gameScene.bottomItemsY - itemBottomOffset.y + itemBottomSize.y / 2f;
                
                // Ratio of the footprint's top-edge line to its bottom-edge line, used to narrow
                // the top of the footprint trapezoid: bottomItemsY -4 and box height 1 give 3 / 4
                // = 0.75.
                angleCoef = Mathf.Abs(gameScene.bottomItemsY + itemBottomSize.y) / Mathf.Abs(gameScene.bottomItemsY);
                
                
                
                // zMax is the depth at which the footprint's bottom edge appears at
                // bottomColliderMaxY; zMin is the depth at which the pivot appears at
                // bottomColliderMinY.
                zMax = Get_Z_FOR_BOTTOM(gameScene.bottomColliderMaxY);
                zMin = Get_Z_By_Y(gameScene.bottomColliderMinY, zMaxLimit, zMinLimit);
            }
            // Placement needs itemWorldY, zMin and zMax computed above, and the color needs the
            // resulting z.
            RepositionItem();
            UpdateColor();
        }
        public void RepositionItem()
        {
            // A negative saved coordinate means no stored position, so a random spot near the
            // lower middle of the screen is used.
            if (itemData.x < 0 || itemData.y < 0)
                v1 = GetRandomPosition();
            else
                v1 = Util.GetWorldPositionOnPlane(new Vector2(itemData.x, itemData.y));
            if (!isTopItem)
                v1 = GetClosestPointOnCollider(v1, v1);
            SetPositionFromScreenByY(v1);
            // Positions are stored in screen pixels, so z is not saved and is rebuilt from y on
            // every placement.
            oldPosition = Camera.main.WorldToScreenPoint(transform.position);
            if (Mathf.Abs(itemData.x - oldPosition.x) > LONG_TOUCH_DELTA || Mathf.Abs(itemData.y - oldPosition.y) > LONG_TOUCH_DELTA)
                isPositionChanged = true;
            itemData.x = oldPosition.x;
            itemData.y = oldPosition.y;
        }
        private void SetPositionFromScreenByY(Vector3 vec)
        {
            // Depth comes from the point's height, clamped to this item's zMin..zMax; the screen
            // round trip applies that depth to the same screen point, after which y is forced back
            // to itemWorldY.
            float z = Get_Z_By_Y(vec.y, zMax, zMin);
            vec = Camera.main.WorldToScreenPoint(vec);
            vec = Util.GetWorldPositionOnPlane(vec, z);
            vec.y = itemWorldY;
            vec.z = z;
            transform.position = vec;
        }
        public void UpdateColor()
        {
            // Equal bounds would divide by zero, so the color is left unchanged.
            if (zMax == zMin)
                return;
            coef = (transform.position.z - zMin) / (zMax - zMin);
            // zMin 0, zMax 20 and z 13 give coef 0.65, a blend of 0.5 for a floor item and 0.325
            // for a top item, so top items darken less.
            sRenderer.color = Color32.Lerp(whiteColor, zColor, isTopItem ? coef / 2F : coef  / 1.3F);
        }
        /// <summary>
        /// Converts pixel coordinates to world units; a point is replaced when at least one of its
        /// coordinates differs from the float.MinValue marker, otherwise the earlier value stays.
        /// </summary>
        public void InitParams(ItemsData.ItemParams itemParams)
        {
            if (itemParams.point1X != float.MinValue || itemParams.point1Y != float.MinValue)
                standingPoint1 = new Vector2(itemParams.point1X / Global.pixelsToUnits, itemParams.point1Y / Global.pixelsToUnits);
            if (itemParams.point2X != float.MinValue || itemParams.point2Y != float.MinValue)
                standingPoint2 = new Vector2(itemParams.point2X / Global.pixelsToUnits, itemParams.point2Y / Global.pixelsToUnits);
            if (itemParams.point3X != float.MinValue || itemParams.point3Y != float.MinValue)
                fishHousePoint = new Vector2(itemParams.point3X / Global.pixelsToUnits, itemParams.point3Y / Global.pixelsToUnits);
        }
        public override void Update()
        {
            try
            {
                base.Update();
            } catch (Exception e)
            {
                // Exceptions from the base update are swallowed so the frame goes on; only the
                // first is sent to the server, but every one is written to the Unity log.
                if (!isLogSent)
                {
                    HttpClientManager.getInstance().SendLog(e);
                    isLogSent = true;
                }
                Debug.LogException(e);
            }
        }
        public virtual void Interact()
        {
            if (itemData.canOnOff)
                ChangeState();
        }
        /// <summary>
        /// Repeats the canOnOff check so direct callers are gated too; on shows frame 1 and off
        /// shows frame 0, with onOff kept in itemData.
        /// </summary>
        public virtual void ChangeState()
        {
            if (itemData.canOnOff)
            {
                if (!itemData.onOff)
                {
                    gotoAndStop(1);
                    itemData.onOff = true;
                }
                else
                {
                    gotoAndStop(0);
                    itemData.onOff = false;
                }
            }
            
        }
        public override bool OnMouseDown()
        {
            // Clears the guard so the OnMouseUp that ends this press is handled.
            b = false;
            // The anchor is captured before the base check, so a drag always starts from the press
            // point.
            cursorPosition = Util.GetWorldPositionOnPlane(Input.mousePosition);
            if (!base.OnMouseDown())
                return false;
            // Only use-item mode interacts and returns true; every other mode, edit mode included,
            // returns false here.
            if (GameScene.gameMode == GameScene.GameMode.game_mode_use_item)
                Interact();
            else
                return false;
            longTouchTimer = 0;
            isTouchStarted = true;
            return true;
            
        }
        public override bool OnMouseDrag()
        {
            if (!base.OnMouseDrag())
                return false;
            if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
            {
                newPosition = Util.GetWorldPositionOnPlane(Input.mousePosition);
                // Cursor movement on the plane since the anchor; the item's own plane position is
                // then taken from its screen position so both are in the same space.
                dif = newPosition - cursorPosition;
                itemPositionOnScreen = Camera.main.WorldToScreenPoint(transform.position);
                itemPositionOnScreen = Util.GetWorldPositionOnPlane(itemPositionOnScreen);
                v = itemPositionOnScreen;
                v.x += dif.x;
                v.y += dif.y;
                // Floor items are fitted to the collider, falling back to not moving; top items
                // only have x clamped to the screen's world edges.
                if (!isTopItem)
                    v = GetClosestPointOnCollider(v, itemPositionOnScreen);
                else if (v.x < startScreen.x)
                    v.x = startScreen.x;
                else if (v.x > endScreen.x)
                    v.x = endScreen.x;
                SetPositionFromScreenByY(v);
                v = Camera.main.WorldToScreenPoint(transform.position);
                v = Util.GetWorldPositionOnPlane(v);
                // The distance the item really moved after clamping and depth snapping.
                dif = v - itemPositionOnScreen;
                UpdateColor();

                gameScene.flyFromItem(this);
                // The anchor advances only by the real move, so movement blocked by a clamp is
                // retried next frame: if the cursor goes 1 right and the item only 0.4, the next
                // frame's dif still holds the other 0.6.
                cursorPosition += dif;
            }
            return true;
        }
        
        /// <summary>
        /// Set by the first OnMouseUp of a press so later calls return early until OnMouseDown
        /// clears it.
        /// </summary>
        protected bool b = false;

        public Vector2 bottomColliderMinPoint, bottomColliderMaxPoint;
        private float y, oldX, oldY, l1, l2, l3, h_c, h, k;
        private Vector2 dot1, dot2;
        /// <summary>
        /// Scratch storage for GetClosestPointOnCollider; y keeps the height the footprint is
        /// snapped to.
        /// </summary>
        private Vector2[] dots;
        public Vector2 GetClosestPointOnCollider(Vector3 v, Vector3 oldPosition)
        {
            
            // The footprint is scaled by the point's height relative to the resting height:
            // itemWorldY -2 and v.y -1 give half size.
            float coef = Mathf.Abs(v.y) / Mathf.Abs(itemWorldY);
            Vector2 center = new Vector2(v.x + itemBottomOffset.x * coef, v.y + itemBottomOffset.y * coef);
            float width = itemBottomSize.x * coef, height = itemBottomSize.y * coef;
            // The footprint is a trapezoid whose top edge is narrowed by angleCoef.
            Vector2
                topLeft = new Vector2(center.x - angleCoef * width / 2, center.y + height / 2),
                topRight = new Vector2(center.x + angleCoef * width / 2, topLeft.y),
                bottomLeft = new Vector2(center.x - width / 2, center.y - height / 2),
                bottomRight = new Vector2(center.x + width / 2, bottomLeft.y);


            // If all four corners are inside the floor collider the point is accepted unchanged.
            if (gameScene.bgBottomCollider.OverlapPoint(topLeft) &&
                gameScene.bgBottomCollider.OverlapPoint(bottomRight) &&
                gameScene.bgBottomCollider.OverlapPoint(bottomLeft) &&
                gameScene.bgBottomCollider.OverlapPoint(topRight))
            {
                return v;
            }
            // Two lines run from (center.x, 0) to the footprint's left and right edges at
            // bottomItemsY; their crossings with the polygon edges give the collider's lower and
            // upper bounds on each side.
            Vector2 cp = new Vector2(center.x, 0f);
            Vector2 rayLeft = new Vector2(cp.x - itemBottomSize.x / 2, gameScene.bottomItemsY), rayRight = new Vector2(cp.x + itemBottomSize.x / 2, gameScene.bottomItemsY);
            Vector2 crossPoint = Vector2.zero;
            IList<float> leftCrosspoints = new List<float>(), rightCrossPoints = new List<float>();
            dots = gameScene.bgBottomColliderPoints;
            // The modulo joins the last vertex back to the first, closing the polygon.
            for (int i = 0; i < dots.Length; i++)
            {
                dot1 = dots[i];
                dot2 = dots[(i + 1) % dots.Length];
                if (IsRayCrossLine(cp, rayLeft, dot1, dot2, ref crossPoint))
                    AddInListWithSort(leftCrosspoints, crossPoint.y);
                if (IsRayCrossLine(cp, rayRight, dot1, dot2, ref crossPoint))
                    AddInListWithSort(rightCrossPoints, crossPoint.y);
            }
            // Without a crossing on both sides there is nothing to fit against, so the fallback
            // position is returned.
            if (leftCrosspoints.Count == 0 || rightCrossPoints.Count == 0)
                return oldPosition;
            
            
            bool fl = true;
            float yLimit, point;
            // A footprint below the lowest crossing on either side is pushed up onto the lower
            // bound; otherwise it sticks out above and is pushed down under the upper bound.
            if (bottomLeft.y < leftCrosspoints[0] || bottomLeft.y < rightCrossPoints[0])
            {
                fl = false;
                // Left crossings -5 and -1 with right -4.8 and -1.2 give a floor at -4.8 and a
                // ceiling at -1.2; with bottomItemsY -4 the scale is 1.2, so a height-1 box
                // becomes 1.2 tall and fits the 3.6 span.
                y = yLimit = leftCrosspoints[0] > rightCrossPoints[0] ? leftCrosspoints[0] : rightCrossPoints[0];
                leftCrosspoints.RemoveAt(0);
                rightCrossPoints.RemoveAt(0);
                coef = Mathf.Abs(yLimit) / Mathf.Abs(gameScene.bottomItemsY);
                point = leftCrosspoints.Count == 0 || rightCrossPoints.Count == 0 ? yLimit : (leftCrosspoints[0] < rightCrossPoints[0] ? leftCrosspoints[0] : rightCrossPoints[0]);
            }
            else
            {
                // The ceiling is the lower of the two highest crossings, and the scale compares it
                // with the footprint's resting top edge at bottomItemsY plus its height.
                y = point = leftCrosspoints[leftCrosspoints.Count - 1] < rightCrossPoints[rightCrossPoints.Count - 1] ? leftCrosspoints[leftCrosspoints.Count - 1] : rightCrossPoints[rightCrossPoints.Count - 1];
                leftCrosspoints.RemoveAt(leftCrosspoints.Count - 1);
                rightCrossPoints.RemoveAt(rightCrossPoints.Count - 1);
                coef = Mathf.Abs(point) / Mathf.Abs(gameScene.bottomItemsY + itemBottomSize.y);
                yLimit = leftCrosspoints.Count == 0 || rightCrossPoints.Count == 0 ? point : (leftCrosspoints[leftCrosspoints.Count - 1] > rightCrossPoints[rightCrossPoints.Count - 1] ? leftCrosspoints[leftCrosspoints.Count - 1] : rightCrossPoints[rightCrossPoints.Count - 1]);
            }
            width = itemBottomSize.x * coef;
            height = itemBottomSize.y * coef;
            // If the scaled footprint does not fit between the bounds the move is refused; with no
            // second crossing the span is zero and the fallback is returned.
            if (point - yLimit < height)
                return oldPosition;
            // With fl set the footprint hangs below y, otherwise it sits on y.
            topLeft = new Vector2(center.x - angleCoef * width / 2, fl ? y : y + height);
            topRight = new Vector2(center.x + angleCoef * width / 2, fl ? y : y + height);
            bottomLeft = new Vector2(center.x - width / 2, fl ? y - height : y);
            bottomRight = new Vector2(center.x + width / 2, fl ? y - height : y);
            center = new Vector2(center.x, (topLeft.y + bottomLeft.y) / 2);
            // Converts the fitted footprint center back to the pivot by removing the scaled
            // offset.
            return new Vector2(center.x - itemBottomOffset.x * coef, center.y - itemBottomOffset.y * coef);
        }
        public Vector2 GetRandomPosition()
        {
            // y lies between the bottom of the screen and one eighth up, and x in the middle half
            // of the width.
            float y = UnityEngine.Random.Range(Util.GetWorldPositionOnPlane(Vector2.zero).y, Util.GetWorldPositionOnPlane(new Vector2(0, Screen.height / 8)).y);
            float x = UnityEngine.Random.Range(Util.GetWorldPositionOnPlane(new Vector2(Screen.width / 4, 0)).x, Util.GetWorldPositionOnPlane(new Vector2(Screen.width * 3 / 4, 0)).x);
            coef = Mathf.Abs(y) / Mathf.Abs(gameScene.bottomItemsY + itemBottomSize.y / 2f);
            // The random point is treated as the footprint center, scaled against the resting
            // footprint center, and shifted back to the pivot.
            return new Vector2(x - itemBottomOffset.x * coef, y - itemBottomOffset.y * coef);
        }
        /// <summary>
        /// Keeps the list ascending by inserting before the first larger value, so equal values go
        /// after existing ones: 2 into [1, 3] gives [1, 2, 3].
        /// </summary>
        public void AddInListWithSort(IList<float> list, float value)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] > value)
                {
                    list.Insert(i, value);
                    return;
                }
            }
            list.Add(value);
        }
        /// <summary>
        /// Moves a point outside the floor collider to the nearest foot of a perpendicular on an
        /// edge that can be reached without crossing another edge, or else to the nearest vertex.
        /// </summary>
        public static Vector2 MoveToCollider(Vector2 v, GameScene scene, ref bool positionChanged)
        {
            positionChanged = false;
            Vector2 newPosition = new Vector2(v.x, v.y);
            // A point already inside is returned as is, with positionChanged false.
            if (scene.bgBottomCollider.OverlapPoint(newPosition))
                return newPosition;
            Vector2 cp;
            Vector2[] dots = scene.bgBottomColliderPoints;
            Vector2 d1, d2;
            float r, r1, r2, delta;
            float min_delta = -1F;
            for (int i = 0; i < dots.Length; i++)
            {
                d1 = dots[i];
                d2 = dots[(i + 1) % dots.Length];
                r = Vector2.Distance(v, d1);
                r1 = Vector2.Distance(v, d2);
                r2 = Vector2.Distance(d1, d2);
                // The perpendicular distance to this edge, or -1 when its foot falls outside the
                // segment.
                delta = GetDistance(r, r1, r2);
                if (delta == -1F) continue;
                // k is the fraction along the edge to the foot: v (0, 2) with edge (-1, 0) to (3,
                // 0) gives r² 5, distance 2, k 1 / 4 and foot (0, 0).
                float k = Mathf.Sqrt(r * r - delta * delta) / r2;
                cp = new Vector2(d1.x + k * (d2.x - d1.x), d1.y + k * (d2.y - d1.y));
                bool isCrossed = false;
                // A foot reached only through another edge is rejected.
                for (int j = 0; j < dots.Length; j++)
                {
                    if (j == i) continue;
                    d1 = dots[j];
                    d2 = dots[(j + 1) % dots.Length];
                    if (IsLineSegmentCross(d1, d2, v, cp))
                    {
                        isCrossed = true;
                        break;
                    }
                }
                if (!isCrossed && (min_delta == -1F || delta < min_delta))
                {
                    min_delta = delta;
                    newPosition = cp;
                }
            }
            // When no edge had a usable foot the closest polygon vertex is used.
            if (min_delta == -1F)
            {
                newPosition = dots[0];
                for (int i = 1; i < dots.Length; i++)
                {
                    if (Vector2.Distance(dots[i], v) < Vector2.Distance(newPosition, v))
                        newPosition = dots[i];
                }
            }
            positionChanged = true;
            return newPosition;
        }
        /// <summary>
        /// True when two segments intersect; parallel segments report no crossing.
        /// </summary>
        private static bool IsLineSegmentCross(Vector2 fd1, Vector2 fd2, Vector2 sd1, Vector2 sd2)
        {
            // A zero cross product of the two directions means the lines are parallel.
            if ((fd1.y - fd2.y) * (sd2.x - sd1.x) - (sd1.y - sd2.y) * (fd2.x - fd1.x) == 0)
                return false;
            float x, y;
            // Vertical and horizontal segments are handled first so the general formula never
            // divides by zero.
            if (fd1.x == fd2.x)
            {
                x = fd1.x;
                y = ((sd2.y - sd1.y) * x + (sd2.x * sd1.y - sd1.x * sd2.y)) / (sd2.x - sd1.x);
            }
            else if (sd1.x == sd2.x)
            {
                x = sd1.x;
                y = ((fd2.y - fd1.y) * x + (fd2.x * fd1.y - fd1.x * fd2.y)) / (fd2.x - fd1.x);
            }
            else if (fd1.y == fd2.y)
            {
                y = fd1.y;
                x = ((sd2.x - sd1.x) * y + (sd1.x * sd2.y - sd2.x * sd1.y)) / (sd2.y - sd1.y);
            }
            else if (sd1.y == sd2.y)
            {
                y = sd1.y;
                x = ((fd2.x - fd1.x) * y + (fd1.x * fd2.y - fd2.x * fd1.y)) / (fd2.y - fd1.y);
            }
            else
            {
                x = ((fd2.x - fd1.x) * (sd2.x * sd1.y - sd1.x * sd2.y) - (sd2.x - sd1.x) * (fd2.x * fd1.y - fd1.x * fd2.y)) / ((sd2.x - sd1.x) * (fd2.y - fd1.y) - (fd2.x - fd1.x) * (sd2.y - sd1.y));
                y = ((fd2.y - fd1.y) * x + (fd2.x * fd1.y - fd1.x * fd2.y)) / (fd2.x - fd1.x);
            }
            // The crossing of the two infinite lines counts only if it lies within the coordinate
            // ranges of both segments.
            bool isXCoordEquals = ((x >= fd1.x && x <= fd2.x || x >= fd2.x && x <= fd1.x) && (x >= sd1.x && x <= sd2.x || x >= sd2.x && x <= sd1.x));
            bool isYCoordEquals = ((y >= fd1.y && y <= fd2.y || y >= fd2.y && y <= fd1.y) && (y >= sd1.y && y <= sd2.y || y >= sd2.y && y <= sd1.y));
            return isXCoordEquals && isYCoordEquals;
        }
        /// <summary>
        /// Treats the first pair of points as an infinite line and reports its crossing with the
        /// segment, returning the point through crossedPoint.
        /// </summary>
        private static bool IsRayCrossLine(Vector2 rayD1, Vector2 rayD2, Vector2 lineD1, Vector2 lineD2, ref Vector2 crossedPoint)
        {
            if ((rayD1.y - rayD2.y) * (lineD2.x - lineD1.x) - (lineD1.y - lineD2.y) * (rayD2.x - rayD1.x) == 0)
                return false;
            float x, y;
            if (rayD1.x == rayD2.x)
            {
                x = rayD1.x;
                y = ((lineD2.y - lineD1.y) * x + (lineD2.x * lineD1.y - lineD1.x * lineD2.y)) / (lineD2.x - lineD1.x);
            }
            else if (lineD1.x == lineD2.x)
            {
                x = lineD1.x;
                y = ((rayD2.y - rayD1.y) * x + (rayD2.x * rayD1.y - rayD1.x * rayD2.y)) / (rayD2.x - rayD1.x);
            }
            else if (rayD1.y == rayD2.y)
            {
                y = rayD1.y;
                x = ((lineD2.x - lineD1.x) * y + (lineD1.x * lineD2.y - lineD2.x * lineD1.y)) / (lineD2.y - lineD1.y);
            }
            else if (lineD1.y == lineD2.y)
            {
                y = lineD1.y;
                x = ((rayD2.x - rayD1.x) * y + (rayD1.x * rayD2.y - rayD2.x * rayD1.y)) / (rayD2.y - rayD1.y);
            }
            else
            {
                x = ((rayD2.x - rayD1.x) * (lineD2.x * lineD1.y - lineD1.x * lineD2.y) - (lineD2.x - lineD1.x) * (rayD2.x * rayD1.y - rayD1.x * rayD2.y)) / ((lineD2.x - lineD1.x) * (rayD2.y - rayD1.y) - (rayD2.x - rayD1.x) * (lineD2.y - lineD1.y));
                y = ((rayD2.y - rayD1.y) * x + (rayD2.x * rayD1.y - rayD1.x * rayD2.y)) / (rayD2.x - rayD1.x);
            }
            // Only the segment's range is checked, so crossings beyond either ray point still
            // count.
            bool isXCoordEquals = ((x >= lineD1.x && x <= lineD2.x || x >= lineD2.x && x <= lineD1.x));
            bool isYCoordEquals = ((y >= lineD1.y && y <= lineD2.y || y >= lineD2.y && y <= lineD1.y));
            if (isXCoordEquals && isYCoordEquals)
            {
                crossedPoint.x = x;
                crossedPoint.y = y;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// For a triangle with sides x1 and x2 from a point to the segment's ends and base x3,
        /// returns the height over the base, or -1 for a degenerate triangle or an obtuse base
        /// angle, where the foot lies outside the segment.
        /// </summary>
        private static float GetDistance(float x1, float x2, float x3)
        {
            if (x1 == 0 || x2 == 0 || x3 == 0) return -1F;
            // Law of cosines in degrees for the two base angles.
            if (57.29578F * Mathf.Acos((x1 * x1 + x3 * x3 - x2 * x2) / (2 * x1 * x3)) > 90F ||
                57.29578F * Mathf.Acos((x2 * x2 + x3 * x3 - x1 * x1) / (2 * x2 * x3)) > 90F)
            {
                return -1F;
            }
            // Heron's formula gives the area, and twice the area over the base is the height.
            float p = (x1 + x2 + x3) / 2F;
            p = 2 * Mathf.Sqrt(p * (p - x1) * (p - x2) * (p - x3)) / x3;
            return p > x1 || p > x2 ? -1F : p;
        }
        public float Get_Z_By_Y(float y, float maxLimit, float minLimit)
        {
            // Both branches reduce to d * (itemWorldY - y) / y with d the camera's distance: d 10,
            // itemWorldY -5 and y -4 give 2.5, while y -2 gives 15, so a floor item placed higher
            // goes deeper.
            float result = Mathf.Abs(Camera.main.transform.position.z) * (y - itemWorldY) * (isTopItem ? -1 : 1) / Mathf.Abs(y);
            return result > maxLimit ? maxLimit : (result < minLimit ? minLimit : result);
        }
        public float Get_Z_FOR_TOP()
        {
            // itemWorldY plus half the height is topItemsY, so this is the depth at which the
            // item's top edge appears at the top of the screen.
            float result = Mathf.Abs(Camera.main.transform.position.z) * (itemWorldY - endScreen.y + itemSize.y / 2f) / Mathf.Abs(endScreen.y);
            return result > zMaxLimit ? zMaxLimit : (result < zMinLimit ? zMinLimit : result);
        }
        public float Get_Z_FOR_BOTTOM(float y)
        {
            // The expression reduces to d * (y - bottomItemsY) / |y|, the depth at which the
            // footprint's bottom edge appears at y.
            float result = Mathf.Abs(Camera.main.transform.position.z) * (y - itemWorldY + itemBottomSize.y / 2f - itemBottomOffset.y) / Mathf.Abs(y);
            return result > zMaxLimit ? zMaxLimit : (result < zMinLimit ? zMinLimit : result);
        }
        public override bool OnMouseUp()
        {
            // Only the first call per press is handled.
            if (b) 
                return false;
            b = true;
            if (!base.OnMouseUp())
                return false;
            if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
            {
                v1 = Camera.main.WorldToScreenPoint(transform.position);
                // A move of more than LONG_TOUCH_DELTA pixels since the last save counts as a drag
                // and is saved into itemData.
                if (Mathf.Abs(v1.x - oldPosition.x) > LONG_TOUCH_DELTA || Mathf.Abs(v1.y - oldPosition.y) > LONG_TOUCH_DELTA)
                {
                    isPositionChanged = true;
                    isDraged = true;
                    itemData.x = v1.x;
                    itemData.y = v1.y;
                    oldPosition = v1;
                }
                else
                    isDraged = false;
                // A tap without a drag opens the properties dialog, except for chests, while it is
                // already open, or when viewing a friend's scene.
                if (!isDraged && !itemData.itemTypeString.Equals("chest") && !gameScene.itemPropertiesDialogScript.IsOpen && Global.currentViewMode != Global.ViewMode.viewModeFriend)
                    DialogManager.GetInstance().ShowItemPropertiesDialog(this);
            }
            return true;
        }
        /// <summary>
        /// Recomputes the size-dependent values as InitItemPosition does, but keeps x and z and
        /// only resets y to the new itemWorldY instead of re-fitting the item.
        /// </summary>
        public void ChangeItemSize()
        {
            if (spriteRegions.Count == 0) return;
            itemSize = new Vector2(curRegion.sprite.bounds.size.x * Mathf.Abs(transform.localScale.x), curRegion.sprite.bounds.size.y * Mathf.Abs(transform.localScale.y));
            if (isTopItem)
            {
                itemWorldY = gameScene.topItemsY - itemSize.y / 2f;
                zMin = Get_Z_By_Y(endScreen.y, zMaxLimit, zMinLimit);
                zMax = Get_Z_FOR_TOP();
            }
            else
            {
                if (standingPoint1.x == float.MinValue)
                {
                    itemBottomSize = new Vector2(itemSize.x, itemSize.y / 5f);
                    itemBottomOffset = new Vector2(0, -itemSize.y / 2f + itemBottomSize.y / 2);
                }
                else
                {
                    itemBottomSize = new Vector2(Mathf.Abs(standingPoint1.x - standingPoint2.x) * Mathf.Abs(transform.localScale.x),
                        Mathf.Abs(standingPoint1.y - standingPoint2.y) * Mathf.Abs(transform.localScale.y));
                    itemBottomOffset = new Vector2(
                        -itemSize.x / 2f + (standingPoint1.x < standingPoint2.x ? standingPoint1.x * Mathf.Abs(transform.localScale.x) : standingPoint2.x * Mathf.Abs(transform.localScale.x)) + itemBottomSize.x / 2f,
                        -itemSize.y / 2f + (standingPoint1.y < standingPoint2.y ? standingPoint1.y * Mathf.Abs(transform.localScale.y) : standingPoint2.y * Mathf.Abs(transform.localScale.y)) + itemBottomSize.y / 2f);
                    itemBottomOffset.x *= itemData.isFlipped;
                }
                itemWorldY = gameScene.bottomItemsY - itemBottomOffset.y + itemBottomSize.y / 2f;
                angleCoef = Mathf.Abs(gameScene.bottomItemsY + itemBottomSize.y) / Mathf.Abs(gameScene.bottomItemsY);
                zMax = Get_Z_FOR_BOTTOM(gameScene.bottomColliderMaxY);
                zMin = Get_Z_By_Y(gameScene.bottomColliderMinY, zMaxLimit, zMinLimit);
            }
            v1 = new Vector3(transform.position.x, itemWorldY, transform.position.z);
            transform.position = v1;
            oldPosition = Camera.main.WorldToScreenPoint(transform.position);
            // Saves the new screen position so it matches the changed rest height.
            itemData.x = oldPosition.x;
            itemData.y = oldPosition.y;
            UpdateColor();
        }
        public override GlobalData GetData()
        {
            // Exposes the item's data as the base data object.
            return itemData;
        }
        /// <summary>
        /// Empty hooks for subclasses that hold birds.
        /// </summary>
        public virtual void AcceptBird(GameObject birdGameObject) { }
        public virtual void ReleaseBirds(GameObject birdGameObject) { }
        public virtual void ReleaseBird(GameObject birdGameObject) { }
    }
}
