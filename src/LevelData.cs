/*
 * Serializable level record filled by JsonUtility. LevelController places prefabs at its position
 * arrays and turns some of them using LR, AR and OR.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public Vector3[] LP;
    public Vector3[] KP;
    public Vector3[] EP;
    public Vector3[] CP;
    public Vector3[] AP;
    public Vector3[] OP;
    public int[] LR;
    public int[] AR;
    public int[] OR;
    public int BT;
    public int MT;
    public int SX;
    public int SZ;
    public int S;
}
