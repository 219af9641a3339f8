/*
 * On Awake, picks one pet to show from the scene's pet objects, based on the current calendar day
 * and which presents have been opened. A pet is shown by activating its object after deactivating
 * all the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PetPicker : MonoBehaviour
{
    //variables
    public List<GameObject> Pets;
    public List<GameObject> SpecialPet;
    public int SpecialPetDayUnlock;
    public List<int> RequiredUnlockedDays;

    void Awake()
    {
        int CurrentDay = Advent.Core.DateModel.instance.CurrentCalendarDay;
        // Passes if any day in RequiredUnlockedDays has its present opened, or if the list is
        // empty; when it fails, no pet object is changed.
        bool rule = false;
        foreach (int Day in RequiredUnlockedDays)
        {
            if (Advent.Core.DateModel.instance.HasPresentBeenOpened(Day)) {
                rule = true;
            }
        }

        if (RequiredUnlockedDays.Count == 0) {
            rule = true;
        }


        if (rule) {
            // On the unlock day only the special pet is shown. On later days it joins the random
            // pool only if that day's present was opened.
            if (CurrentDay == SpecialPetDayUnlock)
            {
                showSpecialPets();
            }
            else if (CurrentDay > SpecialPetDayUnlock && Advent.Core.DateModel.instance.HasPresentBeenOpened(SpecialPetDayUnlock))
            {
                applyRandom(true);
            }
            else {
                applyRandom(false);
            }
        }

    
    }

    private void showSpecialPets() {
        foreach (GameObject pet in Pets)
        {
            pet.SetActive(false);
        }

        foreach (GameObject pet in SpecialPet)
        {
            pet.SetActive(false);
        }
        // SpecialPet needs at least one entry, and only the first entry is ever shown.
        SpecialPet[0].SetActive(true);
    }


    private void applyRandom(bool specialFound)
    {

        foreach (GameObject pet in Pets)
        {
            pet.SetActive(false);
        }

        foreach (GameObject pet in SpecialPet)
        {
            pet.SetActive(false);
        }

        // Random.Range with ints excludes its upper bound. With 4 pets and the special found,
        // maxVal is 5 and x runs from 0 to 4; x == 4 picks the special pet, so each option has a 1
        // in 5 chance.
        int maxVal = Pets.Count;
        if (specialFound) { maxVal+=1; }

        int x = Random.Range(0, maxVal);
        if((x == maxVal-1) && specialFound){
            SpecialPet[0].SetActive(true);
        } else {
            Pets[x].SetActive(true);
        }

    }
}
