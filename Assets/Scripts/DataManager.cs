/*
 * Maps level IDs to text assets. Pairs serialized in the scene as two parallel lists are copied
 * into a hash table when the manager starts. An ID missing from the table is loaded from Resources
 * and added to both the table and the lists through AddLevel.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    private Hashtable mLevels; 

    [HideInInspector, SerializeField] List<string> mKeys;
    [HideInInspector, SerializeField] List<TextAsset> mValues;

    private static DataManager mInstance = null;
    
    private void Awake()
    {
        // The levels serialized into the scene are kept; an object added without them starts empty.
        mKeys = mKeys ?? new List<string>();
        mValues = mValues ?? new List<TextAsset>();

        mInstance = this;
        Init();
        Deserialize();
    }

    protected void Init()
    {
        mLevels = new Hashtable();
    }

    public static DataManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = GameObject.Find("DataManager").GetComponent<DataManager>();
                mInstance.Init();
                mInstance.Deserialize();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Index i of mKeys pairs with index i of mValues, so both lists must stay equal in length; a
    /// key listed twice keeps its later asset.
    /// </summary>
    protected void Deserialize()
    {
        for (int i = 0; i < mKeys.Count; i++)
        {
            mLevels[mKeys[i]] = mValues[i];
        }
    }
    
    public void ClearLevels()
    {
        mLevels.Clear();
        mKeys.Clear();
        mValues.Clear();
    }

    public void AddLevel(string ID, TextAsset data)
    {
        mLevels[ID] = data;
        mKeys.Add(ID);
        mValues.Add(data);
    }

    public string GetLevel(string ID)
    {
        if (!mLevels.Contains(ID))
        {
            //currently locate inside the Resource folder which contrained all the 
            // level data
            string[] lvl = ID.Split('-');
            // An ID such as "3-12" loads LevelsData/Chap3/Level12; an ID with no hyphen makes
            // lvl[1] throw.
            TextAsset data = (TextAsset) Resources.Load("LevelsData/Chap" + 
                lvl[0] + "/Level" + lvl[1]);
            Instance.AddLevel(ID, data);
        }
        
        return ((TextAsset)mLevels[ID]).text; 
    }
}
