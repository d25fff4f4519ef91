/*
 * Builds a Spine skeleton at runtime from Resources rather than from editor-assigned assets. It
 * loads the atlas text, texture and skeleton JSON, wraps them in new AtlasAsset and
 * SkeletonDataAsset instances, and attaches a looping SkeletonAnimation to a new GameObject at the
 * origin.
 */
using UnityEngine;


public class SpineExample : MonoBehaviour  {
	
	public SkeletonAnimation playerAnim;
	public SkeletonDataAsset playerData;
	public AtlasAsset atlasdata;
	GameObject gameObject;



public SpineExample (){
	
}
	void Start () {
		atlasdata = ScriptableObject.CreateInstance<AtlasAsset>();
		playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
		
		TextAsset atlasFile = (TextAsset)Resources.Load("Skeletons/skeleton.atlas", typeof(TextAsset));
		atlasdata.atlasFile = new MyTextAsset(atlasFile);
		Material[] materials = { new Material(Shader.Find("Sprites/Default")) };
		// The same Resources path is loaded twice with different types: as a Texture here and as
		// the skeleton JSON TextAsset below.
		materials [0].mainTexture = (Texture)Resources.Load("Skeletons/skeleton", typeof(Texture));
		atlasdata.materials = materials;
		
		playerData.atlasAssets = new AtlasAsset[1] { atlasdata };
		atlasFile = (TextAsset)Resources.Load( "Skeletons/skeleton", typeof(TextAsset));
		 playerData.skeletonJSON = new MyTextAsset(atlasFile);

		
		gameObject = new GameObject();

		gameObject.transform.localPosition = Vector3.zero;
		
		playerData.scale = 0.03f;
		
		playerAnim = (SkeletonAnimation)gameObject.AddComponent("SkeletonAnimation");
		playerAnim.skeletonDataAsset = playerData;
		playerAnim.state = new Spine.AnimationState(playerAnim.skeletonDataAsset.GetAnimationStateData());

		playerAnim.initialSkinName = "adult-happy";
		playerAnim.calculateNormals = true;
		playerAnim.AnimationName ="walk";
		playerAnim.loop = true;
		// Called after every field is assigned, so the skeleton is built from this data, skin and
		// animation.
		playerAnim.Reset ();

	}
	
	void Update () {
		
	}
	

}
