/*
 * Pools instantiated prefabs by name so callers can reuse GameObjects instead of creating new
 * ones. Start registers each entry of initData. Each PrefabData preloads baseNumber inactive
 * copies loaded from Resources. The active flag is the only marker of use: getNext hands out the
 * first inactive instance, or instantiates, activates and keeps a new one when all are busy.
 * Callers give an object back by deactivating it.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

public class DCResourcePool : DCBase
{
	[System.Serializable]
	public class PrefabData {
		public string prefabName;
		public string pathName;
		public int baseNumber;
		
		protected List<GameObject> instances;
		
		/// <summary>
		/// This constructor does not call init, so instances stays unset; only the three-argument
		/// constructor builds the list.
		/// </summary>
		public PrefabData(){
			
		}
		
		public PrefabData(string name, string path, int number){
			prefabName = name;
			pathName = path;
			baseNumber = number;
			init();
		}
		
		public GameObject getNext(){
			// Scans in list order, so the earliest-created free instance is reused first.
			for(int i = 0 ; i < instances.Count ; i ++){
				// if inactive
				if(instances[i].activeSelf == false){
					instances[i].SetActive(true);
					
					return instances[i];
				}
			}
			
			// if no more avaliable object
			GameObject go = createInstance();
			go.SetActive(true);
			instances.Add(go);
			
			return go;
		}
		
		protected void init(){
			if(string.IsNullOrEmpty(prefabName)||string.IsNullOrEmpty(pathName)){
				return;
			}
			// A negative base count is treated as zero, so no copies are preloaded.
			if(baseNumber<0){
				baseNumber = 0;
			}
			instances = new List<GameObject>(baseNumber);
			for(int i = 0 ; i < baseNumber ; i ++){
				instances.Add(createInstance());
			}
		}

		protected GameObject createInstance(){
			GameObject original = Resources.Load(pathName) as GameObject;
			GameObject instance = (GameObject)GameObject.Instantiate(original);
			instance.SetActive(false);
			return instance;
		}
	}

	public PrefabData[] initData;

	private Dictionary<string, PrefabData> _pool = new Dictionary<string, PrefabData>();
	private bool _isReady = false;
	
	public bool isReady{
		get{return _isReady;}
	}
	
	public void addPrefab(PrefabData data){
		addPrefab(data.prefabName, data.pathName, data.baseNumber);
	}
	
	public void addPrefab(string prefabName, string pathName, int baseNumber){
		// The first registration under a name wins; later ones are logged and ignored, even with a
		// different path or count.
		if(_pool.ContainsKey(prefabName)){
			Debug.LogWarning("[DCResourcePool] Add prefab but it's already exists");
			return;
		}
		PrefabData data = new PrefabData(prefabName, pathName, baseNumber);
		_pool.Add(prefabName, data);
	}
	
	public GameObject getNextObject(string prefabName){
		if(!_pool.ContainsKey(prefabName)){
			Debug.LogWarning("[DCResourcePool] Get object with unknown prefabName");
			return null;
		}
		return _pool[prefabName].getNext();
	}

	public List<GameObject> getNextObject(string prefabName, int number){
		if(!_pool.ContainsKey(prefabName)){
			Debug.LogWarning("[DCResourcePool] Get object with unknown prefabName");
			return null;
		}
		// Zero or negative counts are raised to one, so the list always holds at least one object.
		if(number <= 1){
			number = 1;
		}
		List<GameObject> rt = new List<GameObject>(number);
		// Each getNext call activates its object, so the next pass skips it; with 2 free copies
		// and number 3, both are reused and 1 is created.
		for(int i = 0 ; i < number ; i ++){
			rt.Add(_pool[prefabName].getNext());
		}
		return rt;
	}

	private void Start(){
		init();
	}
	
	private void init(){
		// _isReady stays false until every initData entry has been added.
		_isReady = false;
		if(initData!=null){
			for(int i = 0 ; i < initData.Length ;i ++){
				addPrefab(initData[i]);
			}
		}
		_isReady = true;
	}
}
