using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WalkerContinuty : MonoBehaviour
{
    //this is the component that sits on one GameObject in a scene, that contains a list of all children. 
    //It picks 'current' walkers and broadcasts who those are to all the gameobjects it contains
    //you have to set max walker states correctly.

    public List<GameObject> WalkingPeople;
    public Queue<int> CurrentPeople;

    List<int> ShuffleStates;


    public int maxWalkerStates;
    // Start is called before the first frame update
    void Start()
    {

        CurrentPeople = new Queue<int>();
        ShuffleStates = new List<int>();


        // One entry per state, shuffled, so the queue starts with every state exactly once in a
        // random order.
        for (int i = 0; i < maxWalkerStates; i++)
        {
            ShuffleStates.Add(i);
        }

        HelperList.ShuffleList(ShuffleStates);

        for (int i = 0; i < maxWalkerStates; i++)
        {
            CurrentPeople.Enqueue(ShuffleStates[i]);
        }
        //initialization code

        foreach (GameObject aWP in WalkingPeople)
        {
            // Each listed object takes one state from the queue; more active walkers than
            // maxWalkerStates would empty the queue and Dequeue would throw.
            if (aWP.GetComponentInChildren<Walker>())
            {
                // Sequenced walkers take no state here, so their ContinuityState stays as set in
                // the inspector.
                if (aWP.GetComponentInChildren<Walker>().Sequencing == false)
                {
                    aWP.GetComponentInChildren<Walker>().pickNewWalkerFromQueue(CurrentPeople.Dequeue());
                }
            }
            else if (aWP.GetComponentInChildren<WalkerCurve>())
            {
                aWP.GetComponentInChildren<WalkerCurve>().pickNewWalkerFromQueue(CurrentPeople.Dequeue());
            }
            else if (aWP.GetComponentInChildren<WalkerSnowball>())
            {
                aWP.GetComponentInChildren<WalkerSnowball>().pickNewWalkerFromQueue(CurrentPeople.Dequeue());
            }

        }
    }

    public int pickNewFromQueue(int returnToQueue)
    {
        // Enqueue before Dequeue means the queue size never changes and a walker can get its own
        // state back only when it is the only one queued.
        CurrentPeople.Enqueue(returnToQueue);
        return CurrentPeople.Dequeue();
    }
}
