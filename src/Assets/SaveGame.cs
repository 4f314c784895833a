/*
 * Holds the game's persistent state as plain public fields: story progress and characters,
 * inventory and droid cargo, ship, location and rooms, room pricing, and runtime state such as
 * batteries, travel flags and the current mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SaveGame
{
    //Story Stuff
    public int StoryPoint;
    public List<Character> CharacterList = new List<Character>();

    //What you have
    public List<Item> Inventory = new List<Item>();
    public List<DroidCarringData> DroidItemCarrying = new List<DroidCarringData>();

    //Locations and Location Builder
    public string Ship;
    public string Location;
    public RoomVariables[] RoomList;
  
    public int RoomBasePrice=500;
    public float RoomIncreasePrice=0.5f;
    public int RoomCurPrice=500;

    //RunTime Variables
    public int Batteries;
    public bool Travelling;
    public bool OnPlanet;
    public Mission CurMission;

    //Crane specific
    public CraneStatData CraneStory;


}
