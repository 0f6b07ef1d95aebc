/*
 * Turns a raw experience total into a rank and a progress fraction, using a threshold table loaded
 * once from the "Data/exp" JSON resource. getRank scans the table from the top and returns the
 * index + 1 of the highest threshold reached. getExpPercent places exp between that threshold and
 * the next one. If loading or parsing fails, expData stays null, and the results fall back to rank
 * 1 and 0 progress.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class ExpManager{
	public class ExpData : JsonData<ExpData>{
		public int[] exp;
	}
	
	private ExpData expData;
		
	public ExpManager(){
		readExpData();
	}
	
	public float getExpPercent(int exp){
		int rank = 0;
		return getExpPercent(exp, out rank);
	}
	
	public float getExpPercent(int exp, out int rank){
		rank = 1;
		if(expData == null){
			return 0f;
		}

		// compute rank here
		rank = getRank(exp);
		
		// max rank
		if(rank == expData.exp.Length){
			return 1f;
		}

		// With thresholds [0,100,300] and exp 150, rank is 2, up is 300 and down is 100, giving
		// (150-100)/200 = 0.25.
		int exp_up = expData.exp[rank];
		int exp_down = expData.exp[rank-1];
		float exp_delta = exp_up - exp_down;		
		return (float)(exp-exp_down)/(float)exp_delta;
	}
	
	public int getRank(int exp){
		if(expData == null){
			return 1;
		}
		
		// The top-down scan assumes ascending thresholds; exp below the first entry falls through
		// to rank 1.
		for(int i = expData.exp.Length-1 ; i>=0 ; i --){
			if(exp >= expData.exp[i]){
				return (i+1);
			}
		}
		
		return 1;
	}
	
	private void readExpData() {
		// load data
		TextAsset data = Resources.Load("Data/exp") as TextAsset;
		if(data == null) {
			Debug.LogError("[ExpManager] Load exp data failed");
			return;
		}
		
		// parse data
		try {
			expData = JsonFx.Json.JsonReader.Deserialize<ExpData>(data.text);
		}
		catch (Exception e){
			Debug.LogError("[ExpManager] Parsing exp data failed");
			Debug.LogError(e.Message);
		}
	}
	
	~ExpManager(){
		expData = null;
	}
}
