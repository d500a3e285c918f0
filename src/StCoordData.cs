/*
 * Plain grid coordinate with an id; instances compare by reference, not value.
 */
using UnityEngine;

public class StCoordData {

    public int id;
    public int row;
    public int col;

}
