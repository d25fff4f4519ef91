/*
 * Creates each attachment kind for a skin by name; region and both mesh kinds also take a path,
 * bounding boxes do not.
 */
using System;

namespace Spine {
	public interface AttachmentLoader {
		RegionAttachment NewRegionAttachment (Skin skin, String name, String path);
		MeshAttachment NewMeshAttachment (Skin skin, String name, String path);
		SkinnedMeshAttachment NewSkinnedMeshAttachment (Skin skin, String name, String path);
		BoundingBoxAttachment NewBoundingBoxAttachment (Skin skin, String name);
	}	
}
