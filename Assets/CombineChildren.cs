/*
 * Merges the meshes of enabled child renderers into one mesh per shared material when the object
 * starts. Each child mesh is recorded once per material slot, with a transform relative to this
 * object, in a table keyed by material, and its renderer is then disabled. Each material group
 * goes to MeshCombineUtility.Combine. With a single material, the result lands on this object's
 * own filter and renderer; otherwise each group gets a new child object.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
    public bool generateTriangleStrips = true;

    // Use this for initialization
    void Start () {
    
	    // Find every Mesh inside Children
	    var filters = GetComponentsInChildren(typeof(MeshFilter));
	    // Multiplying this world-to-local matrix by each child's local-to-world matrix maps child
	    // vertices into this object's space, so the merged mesh lines up under this transform.
	    Matrix4x4 myTransform = transform.worldToLocalMatrix;
	    var materialToMesh = new System.Collections.Hashtable();
	    for (int i=0;i<filters.Length;i++) {
		    MeshFilter filter = (MeshFilter)filters[i];
		    Renderer curRenderer = filters[i].GetComponent<Renderer>();
		    MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
		    instance.mesh = filter.sharedMesh;
		    if( curRenderer!=null && curRenderer.enabled && instance.mesh!=null ) {
			    instance.transform = myTransform * filter.transform.localToWorldMatrix;
	
			    Material[] materials = curRenderer.sharedMaterials;
			    for (int m=0;m<materials.Length;m++) {
				    // Material slots beyond the mesh's submesh count reuse the last submesh; for
				    // example, three materials on a two-submesh mesh give indices 0, 1 and 1.
				    instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
	
				    ArrayList objects = (ArrayList)materialToMesh[materials[m]];
				    if (objects != null) {
					    objects.Add(instance);		
				    }
				    else
				    {
					    objects = new ArrayList ();
					    objects.Add(instance);
					    materialToMesh.Add(materials[m], objects);			
				    }
			    }
	
			    // The source renderer is hidden so its geometry is not drawn a second time
			    // alongside the merged copy.
			    curRenderer.enabled = false;
		    }
	    }
	
	    foreach (DictionaryEntry e in materialToMesh)
	    {
		    ArrayList elements = (ArrayList)e.Value;
		    MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
	
		    // With exactly one material, the mesh goes onto this object, adding a filter and
		    // renderer if they are absent.
		    if (materialToMesh.Count == 1)
		    {
			    if( GetComponent(typeof(MeshFilter))==null ) gameObject.AddComponent(typeof(MeshFilter));
			    if( !GetComponent("MeshRenderer") ) gameObject.AddComponent<MeshRenderer>();
			    MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
			    filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			    GetComponent<Renderer>().material = (Material)e.Key;
			    GetComponent<Renderer>().enabled = true;
		    }
		    else 
		    {
			    GameObject go = new GameObject("Combined mesh");
			    go.transform.parent = transform;
			    go.transform.localScale = Vector3.one;
			    go.transform.localRotation = Quaternion.identity;
			    go.transform.localPosition = Vector3.zero;
			    go.AddComponent(typeof(MeshFilter));
			    go.AddComponent<MeshRenderer>();
			    go.GetComponent<Renderer>().material = (Material)e.Key;
                MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
			    filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
                
		    }
	    }
	   
    }
}
