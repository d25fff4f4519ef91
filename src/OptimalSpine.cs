/*
 * Builds a Spine skeleton at runtime from files in a folder instead of from imported assets. Init
 * reads the atlas text, the texture material and the skeleton JSON, and wraps them in freshly
 * created asset objects. It adds a disabled, non-looping SkeletonAnimation that is stepped once by
 * hand, tints slots from the given properties, and sizes a 2D box collider from the skeleton
 * bounds. Flipping is done by negating transform scale, and destruction is reported to
 * OptimalSpineManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using util;
using Spine;
using loader;
using manager;

public class OptimalSpine : MonoBehaviour
{
    public AtlasAsset atlasData;
    public SkeletonDataAsset playerData;
    public SkeletonAnimation playerAnim;

    public Transform birdTransform
    {
        get
        {
            return transform;
        }
    }

    public Renderer birdSpriteRenderer
    {
        get
        {
            return renderer;
        }
    }

    public bool isFlipped { get; set; }

    /// <summary>The size coefficient the fish was fitted with, so UpdateObjects rebuilds it at the same size.</summary>
    public float SizeCoef { get; set; }

    public BirdProperties Properties { get; set; }




    public bool IsTouchDown { get; set; }

    public virtual void OnTouchDown()
    {
        IsTouchDown = true;
    }

    public virtual void OnTouchUp()
    {
        IsTouchDown = false;
    }

    public string Specie { get; set; }

    
    public virtual data.GlobalData GetData()
    {
        return null;
    }

    public virtual float getX()
    {
        return transform.position.x;
    }

    public virtual float getY()
    {
        return transform.position.y;
    }

    public float getDeltaY(texturePacker.AtlasRegion region)
    {
        // Converts the trimmed space in an atlas region to a scaled height. With an original
        // height of 100, offset 10, packed height 80 and scale.y 0.5, the result is 5.
        var deltaY = (region.originalWH.y - region.offset.y - region.packedWH.y) * transform.localScale.y;
        return deltaY;
    }

	public virtual void Start () 
	{
        if (birdSpriteRenderer != null)
            birdSpriteRenderer.sortingOrder = 5;

        Vector3 pos = birdTransform.position;
        // Moves the object to z = -1 in Start, after Init has placed it at z = 0.
        pos.z = -1f;
        birdTransform.position = pos;

    }

	public virtual void flip (bool isFlip)
	{
		// Only a change of state negates x, so repeated calls with the same value do not flip the
		// fish back.
		if (isFlip == isFlipped) 
		{

		} 
		else 
		{
			isFlipped = isFlip;
			Vector3 scale = transform.localScale;
			scale.x *= -1;
			transform.localScale = scale; 
		}
	}

    public void flipY(bool isFlip)
    {
        Vector3 scale = transform.localScale;
        scale.y *= -1;
        transform.localScale = scale;
    }

    protected float framesPerSecond = 0.04f;
    protected float frameTimeCounter = 0;

    public void SetAnimationRateInSeconds(float animationRateInSeconds)
    {
        framesPerSecond = animationRateInSeconds;
    }

    protected bool isLogSent = false;

    public void Init(string path, BirdProperties prop)
    {
        Properties = prop;

        atlasData = ScriptableObject.CreateInstance<AtlasAsset>();
        playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();

      
        atlasData.atlasFile = new MyTextAsset();
        atlasData.atlasFile.text = File.ReadAllText(path + "/skeleton.atlas.txt");
        atlasData.atlasFile.bytes = File.ReadAllBytes(path + "/skeleton.atlas.txt");
        atlasData.atlasFile.name = "skeleton.atlas";
        atlasData.materials = DataLoader.getInstance().GetMaterialByTexturePath(path + "/skeleton.png");
        playerData.atlasAssets = new AtlasAsset[1];
        playerData.atlasAssets[0] = atlasData;
        playerData.skeletonJSON = new MyTextAsset();
        playerData.skeletonJSON.text = File.ReadAllText(path + "/shop.json");
        playerData.skeletonJSON.bytes = File.ReadAllBytes(path + "/shop.json");
        playerData.skeletonJSON.name = "shop";
        // All skeleton units are multiplied by this factor, which the collider size below also
        // uses.
        playerData.scale = 0.0023f;

        playerAnim = gameObject.AddComponent<SkeletonAnimation>();
        playerAnim.skeletonDataAsset = playerData;

        playerAnim.calculateNormals = true;
        playerAnim.loop = false;
        // The animation component is disabled and driven manually: Reset, UpdateWorldTransform and
        // one LateUpdate give a single posed mesh.
        playerAnim.enabled = false;
        playerAnim.Reset();
        playerAnim.skeleton.UpdateWorldTransform();
        playerAnim.LateUpdate();
        InitColor(prop);

        BoxCollider2D bc = gameObject.AddComponent<BoxCollider2D>();
        // The collider matches the skeleton's data width and height, scaled like the skeleton
        // itself.
        bc.size = new Vector2(playerAnim.skeleton.Data.Width, playerAnim.skeleton.Data.Height) * playerData.scale;
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
         
    }

    public void OnDestroy()
    {
        // Tells the manager that this instance is gone so it can update its own records.
        OptimalSpineManager.GetInstance().OptimalSpineDestroyed(this);
    }

    public void InitColor(BirdProperties prop)
    {
        Properties = prop;
        List<SlotData> color3 = new List<SlotData>();
        if (prop.colors != null)
        {

            for (int i = 0; i < prop.colors.Count; i++)
            {
                Color32 color = (Color32)util.Util.HexToColor(prop.colors[i].ToString());
                foreach (Slot s in playerAnim.skeleton.Slots)
                {
                    // Color i goes to every slot whose name contains "color" plus i+1. Because
                    // this is a substring match, color 1 also reaches slots named with color10 or
                    // color11.
                    if (s.Data.Name.Contains("color" + (i + 1)))
                    {
                        color3.Add(s.Data);
                    }
                }
                SlotData fdg;
                for (int j = 0; j < color3.Count; j++)
                {
                    fdg = color3[j];
                    // Converts each 0 to 255 channel to Spine's 0 to 1 range, so 255 becomes 1.
                    fdg.R = color.r / 255f;
                    fdg.G = color.g / 255f;
                    fdg.B = color.b / 255f;
                    fdg.A = color.a / 255f;
                }
                // Cleared so that slots from one color are not tinted again with the next one.
                color3.Clear();
            }
        }

        // Rebuilds and redraws the skeleton so that the new setup colors are used by the slots and
        // the mesh.
        playerAnim.Reset();
        playerAnim.skeleton.UpdateWorldTransform();
        playerAnim.LateUpdate();
        playerAnim.skeleton.SetSlotsToSetupPose();
    } 
}
