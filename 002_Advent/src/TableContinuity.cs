/*
 * Gives each table person a distinct animator state at Start. The numbers 0 to TotalStates-1 are
 * passed to HelperList.ShuffleList, queued in the resulting order, and dequeued one per
 * TablePeople entry that has a TablePicker child. TotalStates must be at least the number of such
 * entries, since Dequeue on an empty queue throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableContinuity : MonoBehaviour
{
    public List<GameObject> TablePeople;
    public Queue<int> CurrentPeople;
    private List<int> ShuffleStates;

    public int TotalStates;

    void Start()
    {
        CurrentPeople = new Queue<int>();
        ShuffleStates = new List<int>();
        for (int i = 0; i < TotalStates; i++)
        {
            ShuffleStates.Add(i);
        }
        HelperList.ShuffleList<int>(ShuffleStates);
        for(int i = 0; i < TotalStates; i++)
        {
            CurrentPeople.Enqueue(ShuffleStates[i]);
        }

        foreach(GameObject go in TablePeople)
        {
            if(go.GetComponentInChildren<TablePicker>())
            {
                go.GetComponentInChildren<TablePicker>().PickNewPerson(CurrentPeople.Dequeue());
            }
        }
    }
}
