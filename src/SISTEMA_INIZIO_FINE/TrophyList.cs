/*
 * Lists the trophies as a scrollable table and marks the ones the player holds. Each trophies
 * entry is "name:points". Awake builds the parallel list trophiesTaken from the preferences t0, t1
 * and so on, holding "no" when absent and otherwise a status that OnGUI reads as "ok" or a number.
 * OnGUI draws one 40-pixel row per trophy with a cup, the name, the points and, for numeric
 * statuses, a share count, and Update scrolls the view by touch drag.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]
public class TrophyList : MonoBehaviour {

	private ArrayList leaderboard = new ArrayList();
	public ArrayList trophiesTaken = new ArrayList();
	
    public Vector2 scrollPosition;
	
	public Texture2D cup;
	public Texture2D row;
	
	public Rect scrollRect;
	public Rect scrollRectPosition;
	
	public GUIStyle rowStyle;
	public GUIStyle pointsStyle;
	public GUIStyle shareStyle;
	
	private Rect pos;
	
	public GUISkin skin;
	
	public string [] trophies;
	
	private int deltaY;
	
	public int shareDeltaX = 200;
	
	public bool debug = false;
	void Awake()
	{
		for(int i = 0;i < trophies.Length;i++)
		{
			string objectName = "t"+i;
			string tvalue = string.Empty;
			// Trophy 0 is stored as an int, where a positive value becomes its text and anything
			// else becomes "no"; the others are strings that default to "no".
			if(i ==0 )
			{
				tvalue = PlayerPrefs.GetInt(objectName,0) > 0 ? PlayerPrefs.GetInt(objectName,0) + string.Empty : "no";
			}
			else
			{
				tvalue = PlayerPrefs.GetString(objectName,"no");
			}
			
			if(debug)
			{
				// debug marks every trophy as held.
				tvalue = "ok";
			}
			
			trophiesTaken.Add(tvalue);
			
			Debug.Log("" + objectName + ":" + tvalue);
		}
	}
	
    void OnGUI()
    {
		GUI.skin = skin;
        scrollPosition = GUI.BeginScrollView(scrollRectPosition, scrollPosition, scrollRect);
		
		deltaY = 10;
		
		string status;
		
		int counter = 0;
		
		Color c = Color.white;
		
		foreach(string trophy in trophies)
		{
			// Entries past the end of trophiesTaken count as "no".
			if(trophiesTaken != null && counter < trophiesTaken.Count)
			{
				status = trophiesTaken[counter] + string.Empty;
			}
			else
			{
				status = "no";
			}
			
			counter ++;
			
			// rowStyle and GUI.color are shared by all rows, so each status sets them again; a
			// missing trophy is drawn at 0.65 alpha.
			if(status  == "no")
			{
				rowStyle.normal.textColor = new Color(1,1,1,0.65f);
				GUI.color = new Color(1,1,1,0.65f);
			}
			else
			if(status  == "ok")
			{
				GUI.color = c;
				rowStyle.normal.textColor = Color.white;
			}
			else
			if(int.Parse(status) > 0)
			{
				GUI.color = c;
				rowStyle.normal.textColor = Color.white;
			}
			
			
			// Points take the same colour as the name.
			pointsStyle.normal.textColor = rowStyle.normal.textColor;
			
			if(status  != "no")
			{
				pos = new Rect(15,deltaY,40,40);
				GUI.DrawTexture(pos,cup);
			}
			
			// Each entry must contain ':', e.g. "Goal:10" gives the name "Goal" and the label "10
			// pt".
			string tname = trophy.Split(':')[0];
			string tpoints = trophy.Split(':')[1] + " pt";
			
			pos = new Rect(75,deltaY,scrollRectPosition.width - 120,40);
			GUI.Label(pos,tname,rowStyle);
			
			pos = new Rect(scrollRectPosition.width - 70,deltaY,40,40);
			GUI.Label(pos,tpoints,pointsStyle);
			
			// Only numeric statuses show a share count, e.g. "3" gives "Condiviso 3 volte".
			if(status  != "no" && status  != "ok")
			{
				pos = new Rect(scrollRectPosition.width - shareDeltaX,deltaY,100,40);
				GUI.Label(pos,"Condiviso " + status + " volte",shareStyle);
			}
			
			// Each row is 40 pixels high, with a one-pixel separator drawn at its bottom edge.
			deltaY += 40;
			
			pos = new Rect(65,deltaY,scrollRectPosition.width - 60,1);
			GUI.DrawTexture(pos,row);
		}

        GUI.EndScrollView(true);
		
		// Restores the default skin so that other GUI code is not drawn with this one.
		GUI.skin = null;
    }

	void Update()
    {
        // Only the first moving touch in a frame scrolls the view, by its vertical movement since
        // the last frame.
        foreach (Touch touch in Input.touches)
		{
            if (touch.phase == TouchPhase.Moved)
			{
				scrollPosition.y += touch.deltaPosition.y;
				break;
			}
		}
    }
}
