using UnityEngine;

using System;
using System.IO;

public class ExportInfo : MonoBehaviour
{
	public Type type;

	public enum Type{
		SCENE, ORNAMENT, PROP
	}

	private const string ORNAMENT_LAYER = "Ornament";
	private const string SCENE_LAYER = "Default";

	void FixedUpdate()
	{
		// Disabled on the first physics tick so the export file is written once per enable.
		enabled = false;

		string path = Application.loadedLevelName + ".txt";

		#region Create & Init
		StreamWriter sw = null;
		Transform root = transform;
		int count = root.childCount;
		int i = 0;
		
		switch(type){
			case Type.SCENE:
				// The file name is the type prefix plus the level name, e.g. level "Track1" as
				// SCENE gives Assets/Resources/Data/Scene/SceneTrack1.txt.
				path = "Assets/Resources/Data/Scene/Scene" + path;
				break;
			case Type.ORNAMENT:
				path = "Assets/Resources/Data/Ornament/Ornament" + path;
				break;
			case Type.PROP:
				path = "Assets/Resources/Data/Prop/Props" + path;
				break;
		}

		// CreateText overwrites any earlier export for this level and type.
		sw = File.CreateText(path); 
		
		// One slot per direct child, in hierarchy order; grandchildren are not exported, nor a
		// child that builds no record.
		BaseInfo[] infos = new BaseInfo[count];
		Transform child = null;
		
		i = 0;
		#endregion
		
		BaseInfo info = null;
		string[] names = null;
		string layerName = null;
		string helpName = null;
		Vector3 pos = Vector3.zero;
		Vector3 rot = Vector3.zero;
		Item item = null;
		
		for(; i < count; i++){
			child = root.GetChild(i);
			helpName = child.name;
			
			// Only the text before the first '_' is kept as the exported name, so "Tree_03"
			// exports as "Tree"; a name without '_' is kept whole.
			names = helpName.Split('_');
			
			if(names.Length > 1){
				Debug.Log("success !!! \n" + helpName + ", after split is " + names[0] + " , " + names[1]);
				helpName = names[0];
			}
			else{
				Debug.LogError("error!!! \n" + helpName + ", is not split with '_' , will use " + helpName + " !!!");
			}
			
			layerName = LayerMask.LayerToName(child.gameObject.layer);
			pos = child.position;
			// The layer decides the record shape: Ornament keeps rotation, Default keeps position
			// only, other layers need an Item component.
			if(layerName.Equals(ORNAMENT_LAYER)){
				rot = child.eulerAngles;
				info = new OrnamentInfo(helpName, pos.x, pos.y, pos.z, rot.x, rot.y, rot.z);
			}
			else if(layerName.Equals(SCENE_LAYER)){
				info = new BaseInfo(helpName, pos.x, pos.y, pos.z);
			}
			else{
				info = null;
				item = child.GetComponent<Item>();
				if(item != null){
					rot = child.eulerAngles;
					info = new ItemInfo(helpName, pos.x, pos.y, pos.z, item.id);
				}
			}
			
			// A child on another layer without an Item stores null, which is left out below.
			infos[i] = info;
		}
		
		// LitJson writes a whole float without a fraction; the loader reads every number but the
		// id as a double, so whole values get their ".0" back.
		string str = System.Text.RegularExpressions.Regex.Replace(LitJson.JsonMapper.ToJson(Array.FindAll(infos, x => x != null)), "(\"(?:x|y|z|aX|aY|aZ)\":-?\\d+)(?=[,}])", "$1.0");
		
		sw.WriteLine(str);
		sw.Close();
		
		// The file is read back only to log its first line for checking.
		StreamReader sr = System.IO.File.OpenText(path);
		string j = sr.ReadLine();
		
		Debug.Log(j);
		sr.Close();
	}
}
