/*
 * Builds a stick puppet of the given Height under this transform in Awake, gives each bone the
 * shared mesh and material so it renders, then runs init.
 */
using UnityEngine;
public class DummyPuppet : MonoPuppet
{
	public Mesh mesh;
	public Material material;
	public float Height = 1.8f;
	private void Awake()
	{
		_puppet = Mocap_ActorSticks.CreatePuppet(transform, Height); 

		for (int i =0; i < _puppet.Bones.Length;i++)
		{
			MeshFilter filter = _puppet.Bones[i].gameObject.AddComponent<MeshFilter>();
			MeshRenderer render = _puppet.Bones[i].gameObject.AddComponent<MeshRenderer>();

			filter.sharedMesh = mesh;
			render.sharedMaterial = material;
		}
		
		
		init();
	}
}
