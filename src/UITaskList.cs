/*
 * Builds the task grid once from Mansion.Main.TaskList and keeps it current. UpdateList clones
 * TaskPrefab for each task, hands the clone its TaskData and refreshes that task's state from
 * Mansion.Main.Statistics. It hides rows that are finished (completeFlag 2) or above the player's
 * level, and Update later shows hidden rows whose level has been reached. Through the static
 * Instance, other code calls OnCompleteTask, which either swaps a row's task for its successor or
 * hides the row.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/TaskList")]
public class UITaskList : MonoBehaviour {
	
	public UIGrid Grid;
	
	public UITaskData TaskPrefab;
	
	public static UITaskList Instance;
	
	private void Awake(){
		Instance = this;
	}
	
	private void OnDestroy(){
		Instance = null;
	}
	
	// Use this for initialization
	void Start () {	
		UpdateList();
	}
	
	// Update is called once per frame
	void Update () {
		if (Grid == null) return;

		// A row hidden below its unlock level runs no Update of its own, so it is shown from here
		// once the player reaches that level.
		for (int i=0; i<Grid.transform.childCount; i++) {
			UITaskData uiTask = Grid.transform.GetChild(i).GetComponent<UITaskData>();
			if (!uiTask.gameObject.activeSelf && uiTask.InstData.completeFlag < 2 && Mansion.Main.lv >= uiTask.InstData.unlockLv) {
				uiTask.gameObject.SetActive(true);
				Grid.repositionNow = true;
			}
		}
	}
	
	public void UpdateList(){

		if (Grid == null || TaskPrefab == null) return;
		
		// A grid that already has children is left alone, so the list is built only once per grid.
		if (Grid.gameObject.transform.childCount > 0) {
			return;
		}

		foreach (TaskData task in Mansion.Main.TaskList) {
			
			GameObject cloneObject = Instantiate(TaskPrefab.gameObject) as GameObject;
			cloneObject.name = task.name;
			cloneObject.transform.parent = Grid.transform;
			cloneObject.transform.localPosition = new Vector3(0,0,0);
			cloneObject.transform.localScale = new Vector3(1,1,1);
			
			
			UITaskData uiTask = cloneObject.GetComponent<UITaskData>();
			uiTask.InstData = task;
			// State is refreshed before naming because the name prefix depends on completeFlag.
			task.UpdateState(Mansion.Main.Statistics);
			if (task.taskType == TaskData.TASK_TYPE.日常) {
				cloneObject.name = '1'+cloneObject.name;
			}


			// The first character is 3 minus completeFlag, followed by '1' for daily tasks. A
			// daily task X with flag 1 is named "21X"; a non-daily one with flag 0 is named "3X".
			cloneObject.name = (3-task.completeFlag).ToString()+cloneObject.name;
            // n级开启任务
            if (task.completeFlag == 2 || Mansion.Main.lv < task.unlockLv)
            {
				cloneObject.SetActive(false);
			}
		}
		
		Grid.Reposition();
		Grid.repositionNow = true;
	}
	
	private void ClearGrid() {
		for (int i=0; i<Grid.gameObject.transform.childCount; i++) {
			GameObject child = Grid.transform.GetChild(i).gameObject;
			Object.DestroyObject(child);
		}
		
		// Destroy only takes effect at the end of the frame, so detaching makes a following
		// childCount check read 0 straight away.
		Grid.gameObject.transform.DetachChildren();
	}
	
	
	public void OnCompleteTask(StatisticsData.INFO_TYPE type, TaskData nextTask){
		for (int i=0; i<Grid.gameObject.transform.childCount; i++) {
			UITaskData uiTask = Grid.transform.GetChild(i).GetComponent<UITaskData>();
			TaskData task = uiTask.InstData;
			
			if (task.type == type) {
				if (nextTask == null) {
					task.completeFlag = 2;
					uiTask.gameObject.SetActive(false);
				}else{
					// Progress is saved before CloneTo overwrites the task with its successor's
					// data, then restored so it carries over to the new task.
					int val = task.curValue;
					nextTask.CloneTo(task);
					task.curValue = val; 
					task.UpdateState(Mansion.Main.Statistics);
					// Substring(1) drops only the old flag digit and keeps the daily marker and
					// task name.
					uiTask.gameObject.name = (3-task.completeFlag).ToString()+uiTask.gameObject.name.Substring(1);
				}
				Grid.repositionNow = true;
				// Only the first row with a matching type is changed.
				return;
			}
		}
	}
}
