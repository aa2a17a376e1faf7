/*
 * Unity editor wizard, opened from the context menu of a MeshRenderer or SkinnedMeshRenderer, that
 * pairs a material whose shader name ends in "Regular" with one using the matching "Backward"
 * shader. RunWizard stores the clicked renderer in static state and opens one wizard. OnGUI
 * rebuilds the list of the renderer's Regular materials on each pass and lets the user pick one.
 * Proceed either copies that material's properties into a Backward material already on the
 * renderer, or sets a flag so OnGUI draws an inner window. That window copies the properties into
 * a chosen material and inserts it into the renderer's array.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEditor;

public class BackwardMaterialBuilder : ScriptableWizard
{
		
	private static BackwardMaterialBuilder m_Win;

	public static bool doCreateBWMaterial;
	public static Renderer targetRenderer;

	/// <summary>
	/// Filled in DoMaterialCreatorWindow and then assigned as the renderer's new material array.
	/// </summary>
	List<Material> materials = new List<Material>();
	Material regularMaterial;
	Material backwardMaterial;
	/// <summary>
	/// Material picked in the inner window; SetMaterialProperties writes the shader and properties
	/// into it.
	/// </summary>
	Material matToSaveTo;

	/// <summary>
	/// Set by Proceed when no Backward partner exists; OnGUI draws the inner window only while this
	/// is true.
	/// </summary>
	bool showMaterialCreatorWindow=false;
	
	/// <summary>
	/// OnGUI stores the window's returned rectangle here, so a dragged window stays where it was
	/// dropped.
	/// </summary>
	Rect windowRect = new Rect(100f, 100f, 500f, 200f);
	
	bool forceShader=false;
	
	static string FRONT_FACE_SUFFIX = "Regular";
	static string BACK_FACE_SUFFIX = "Backward";
		

	/// <summary>
	/// Regular materials keyed by shader name; a second material with the same shader is skipped,
	/// so only the first in renderer order can be chosen.
	/// </summary>
	Dictionary<string,Material> matsMap=new Dictionary<string, Material>();
	/// <summary>
	/// Same keys as matsMap in insertion order, giving the selection grid a stable row order.
	/// </summary>
	List<string> matNames=new List<string>();
	int intSelectedMat=0;

	[MenuItem("CONTEXT/MeshRenderer/Set 2-sided Materials")]
	static void UpdateBackwardMaterialForMeshRenderer(MenuCommand cmd)
	{
		RunWizard(cmd);
	}

	[MenuItem("CONTEXT/MeshRenderer/Set 2-sided Materials", true)]
	static bool ValidateBackwardMaterialForMeshRendererContext(MenuCommand cmd)
	{ 
		// Validation handler: the menu entry is enabled only when the inspected component is a
		// MeshRenderer.
		return cmd.context is MeshRenderer; 
	}


	[MenuItem("CONTEXT/SkinnedMeshRenderer/Set 2-sided Materials")]
	static void UpdateBackwardMaterialForSkinnedMeshRenderer(MenuCommand cmd)
	{
		RunWizard(cmd);	
	}
	
	[MenuItem("CONTEXT/SkinnedMeshRenderer/Set 2-sided Materials", true)]
	static bool ValidateBackwardMaterialForSkinnedMeshRendererContext(MenuCommand cmd)
	{ 
		return cmd.context is SkinnedMeshRenderer; 
	}


	static void RunWizard(MenuCommand cmd){	
		
		// Read before targetRenderer is overwritten, so it is true only when no renderer has been
		// targeted since the static fields were last reset.
		doCreateBWMaterial  = targetRenderer == null;
		targetRenderer = (Renderer) cmd.context;
		// m_Win and targetRenderer are shared by every wizard, so the earlier wizard is closed before
		// they point at the new one.
		if (m_Win != null){
			m_Win.Close();
		}
		m_Win = (BackwardMaterialBuilder)DisplayWizard("Create & Update Backwards Materials", typeof(BackwardMaterialBuilder));	
		
	}


	void OnGUI(){
		if (m_Win!=null){
			
			List<string> keysToRemove = new List<string>();
			
			// Matching entries are collected first and removed afterwards, because a Dictionary
			// cannot be changed while it is being enumerated.
			foreach (KeyValuePair<string,Material> entry in matsMap)
			{
				if (!MaterialAlreadyExists(entry.Value)){
					keysToRemove.Add(entry.Key);
				}
			}
			
			foreach (string keyToRemove in keysToRemove){
				matsMap.Remove(keyToRemove);
				matNames.Remove(keyToRemove);
			}
			
			
			// Regular materials added to the renderer since the last pass are picked up here, so
			// the list follows inspector edits while the wizard is open.
			foreach (Material mat in targetRenderer.sharedMaterials){
				if (mat != null && !matsMap.ContainsKey(mat.shader.name) && IsRegularMaterial(mat)){
						matsMap.Add(mat.shader.name,mat);
						matNames.Add(mat.shader.name);
				}
			}
			
			if (matNames.Count>0){
				// One column gives one row per shader name; the call returns the clicked row, or
				// the current index if nothing is clicked.
				intSelectedMat = GUILayout.SelectionGrid(intSelectedMat,matNames.ToArray(),1);			
			}
			else {
				GUILayout.Label("Nothing to operate on ! \nThe Renderer of the object \"" +targetRenderer.gameObject.name+ "\" must contain at least one Material with a \"Regular\" shader");
				if(GUILayout.Button("Abort")){
					m_Win.Close();	
				}
				return;
			}
			GUILayout.Space(50);
			
			// Pruning can shorten matNames below the stored index, so the index is kept in the list.
			if (intSelectedMat >= matNames.Count){
				intSelectedMat = matNames.Count - 1;
			}
			regularMaterial = matsMap[matNames[intSelectedMat]];
			        
				// On a pass where Proceed is clicked, the inner window is not drawn; it shows from
				// the next pass once Proceed has set the flag.
				if (GUILayout.Button("Proceed")) {
					Proceed();
				}
			else {
			
				if (showMaterialCreatorWindow == true && m_Win != null){
					m_Win.BeginWindows();
					
					windowRect = GUILayout.Window (1, windowRect, DoMaterialCreatorWindow, "Regular => Backward");
					
					m_Win.EndWindows();
					}
		
			}
		}
	}



	
	void Proceed()
	{
		
			Material mat = regularMaterial;
			if (mat != null){
				
				if (mat.shader.name.EndsWith(FRONT_FACE_SUFFIX))
				{
					
					Debug.Log("Regular Mat found : " + mat.shader.name);
					
					Material synchedBWMat = null;
					
					// Only the first other material with exactly the Backward shader name is used.
					// The loop stops there even if Shader.Find fails, which leaves synchedBWMat
					// null and leads to the create prompt.
					foreach (Material tmat in targetRenderer.sharedMaterials){
						
						// Replace changes every "Regular" in the name, e.g. "Custom/Bump Regular"
						// becomes "Custom/Bump Backward".
						string backwardShaderName = mat.shader.name.Replace(FRONT_FACE_SUFFIX,BACK_FACE_SUFFIX);
						Shader backwardShader = Shader.Find (backwardShaderName);
						
						if (tmat != null && tmat != mat && tmat.shader.name == backwardShaderName){
							
							Debug.Log("Backward Mat found : " + tmat.shader.name);
							
							if (backwardShader != null){
								// The shader is set before the copy so the Backward material keeps
								// its own shader while taking the Regular one's property values.
								tmat.shader = backwardShader;												
								tmat.CopyPropertiesFromMaterial(mat);
								synchedBWMat = tmat;
							}
							
							break;
						}
					}

						if (synchedBWMat != null){
							EditorUtility.DisplayDialog("Info !", "The Regular material [SHADER : \""  + mat.shader.name + "\"] \n\nAND \n\nthe Backward material [SHADER : \"" + synchedBWMat.shader.name+"\"] \nhave been successfuly synchronized ...\n\nPlease give a click in the \"Inspector Tab\" to show the changes ;-)","Ok");
							Debug.Log("Synch. done !");
						}
						else {
							bool isOk = EditorUtility.DisplayDialog("Warning !", "The Regular material \"" + mat.shader.name + "\" was found,\nbut no related Backward one.\nTry to create the Backward material ?","Ok","Cancel");
							if (isOk){
						
								string backwardShaderName = mat.shader.name.Replace(FRONT_FACE_SUFFIX, BACK_FACE_SUFFIX);

								Shader backwardShader = Shader.Find (backwardShaderName);
								if (backwardShader == null){
									
									bool isOk2 = EditorUtility.DisplayDialog("Warning !", "The Backward shader \"" + backwardShaderName + "\" could not be found !\nRTFM : To create a \"Backward\" shader from any other regular one, just add a \"CULL Front\" instruction at the beginning of your original shader.\nThen, invert the back faces normals by adding a \"-\"n in the normals unpacking instruction. Ex : \"o.Normal = -UnpackNormal(tex2D(_BumpMap, IN.uv_BumpMap));\" ...","Ok");
									if (isOk2){
										m_Win.Close();
									}
								}
								else {
									
									
									regularMaterial = mat;
									
									Debug.Log("Creating material : \"" + backwardShader.name + "\" ...");
									// regularMaterial stays the source for
									// DoMaterialCreatorWindow, which runs inside a later OnGUI
									// pass.
									showMaterialCreatorWindow = true;
									
								}
								
							}
						}
				}
				else {
					bool isOk3 = EditorUtility.DisplayDialog("Warning !","The material named \"" + mat.shader.name + "\" should be a regular one ...","Try Again","Cancel");
					// "Try Again" returns true and keeps the wizard open for another selection;
					// only Cancel closes it.
					if (!isOk3){
						m_Win.Close();
					}
				}
				
			}
			else {
				EditorUtility.DisplayDialog("Warning !","The material named \"" + mat.shader.name + "\" should be != null ...","Ok");
			}
		
	}

	
	public void DoMaterialCreatorWindow (int id) {
		
		matToSaveTo = (Material)EditorGUILayout.ObjectField("Target Backup Material : ",matToSaveTo,typeof(Material));
		
		forceShader = GUILayout.Toggle(forceShader,"Force Shader");
		
		if(GUILayout.Button("Proceed")){

			if (matToSaveTo!=null)
			{
				bool worked;
				if (forceShader){
					worked=SetMaterialProperties(regularMaterial,true);
				}
				else {
					worked=SetMaterialProperties(regularMaterial,false);
				}
				
				if (!worked){
					EditorUtility.DisplayDialog("Error !","Copy failed because of uncompatible shaders. \nPlease retry with \"Force Shader\" checked ...","Ok");
					showMaterialCreatorWindow=false;
					return;
				}
				
				backwardMaterial = matToSaveTo;

				// Each material is copied in order, and the backup is inserted right after the
				// Regular one unless it is already on the renderer. For example [A, R, B] with
				// backup W becomes [A, R, W, B].
				foreach (Material currentMat in targetRenderer.sharedMaterials){
					materials.Add(currentMat);
					
					if (currentMat == regularMaterial && !MaterialAlreadyExists(backwardMaterial)){
						materials.Add(backwardMaterial);

					}
				}
				
				// The whole array is assigned back in one step, because changing the array read
				// from sharedMaterials does not update the renderer.
				targetRenderer.sharedMaterials = materials.ToArray();
				showMaterialCreatorWindow=false;
				m_Win.Close();
			}
			else {
				string append = string.Empty;
				if (matToSaveTo == null){
					append = "The selected material is Null !";
				}
				else {
					append = "The material \"" + matToSaveTo.shader.name+ "\" is Null or not a \"Backward\" one !";
				}
				
				EditorUtility.DisplayDialog("Warning !",append,"Ok");
			}
		}
		// Repaint keeps the inner window redrawn while it is open, so the field and toggle respond
		// straight away.
		Repaint();
		
		
		// With no rectangle, DragWindow makes the whole window draggable. It comes last so the
		// controls above still receive their clicks first.
		GUI.DragWindow();
	}
	
	
	public bool SetMaterialProperties(Material mat, bool forceShader){
		
		// This parameter hides the forceShader field. When it is true, the target's shader is
		// replaced before the base-name check so that the check can pass.
		if (forceShader){
			
			string backwardShaderName = mat.shader.name.Replace(FRONT_FACE_SUFFIX, BACK_FACE_SUFFIX);
			
			Shader backwardShader = Shader.Find (backwardShaderName);
			if (backwardShader == null){
				
				
				EditorUtility.DisplayDialog("Warning !", "The shader [" + backwardShaderName + "] couln't be found \nand will be skipped from material copy !","Ok");
			}
			else {
				
				matToSaveTo.shader = backwardShader;

			}
		}
		
		// On failure the target's properties are left as they were, though a forced shader change
		// has already been applied.
		if (!IsSameBasedMaterials(mat,matToSaveTo)){
			return false;
		}
			
			
		matToSaveTo.CopyPropertiesFromMaterial(mat);
		return true;
	}
	
	
	public bool IsRegularMaterial(Material mat){
		return mat.shader.name.EndsWith(FRONT_FACE_SUFFIX);
	}
	
	
	public bool IsBackwardMaterial(Material mat){
		return mat.shader.name.EndsWith(BACK_FACE_SUFFIX);
	}
	
	
	public bool IsSameBasedMaterials(Material mat1, Material mat2){
		
		string str1 = mat1.shader.name;
		string str2 = mat2.shader.name;
		
		// The text after the last space is dropped, so for example "Custom Diffuse Regular" and
		// "Custom Diffuse Backward" both compare as "Custom Diffuse". A name with no space has no
		// such base and only matches the same name.
		if (str1.LastIndexOf(' ') < 0 || str2.LastIndexOf(' ') < 0){
			return str1 == str2;
		}
		return str1.Substring(0,str1.LastIndexOf(' ')) == str2.Substring(0,str2.LastIndexOf(' '));
	}
	
	/// <summary>
	/// Linear scan of the renderer's current array using Unity's == comparison; OnGUI uses it to
	/// prune stale entries and the inner window uses it to avoid inserting a material twice.
	/// </summary>
	public bool MaterialAlreadyExists(Material mat)
	{
		
		bool alreadyThere = false;
		
		foreach (Material currentMat in targetRenderer.sharedMaterials){
			
			if (currentMat == mat){
				alreadyThere = true;
				break;
			}
		}
		
		return alreadyThere;		
	}
	
	
	
}
