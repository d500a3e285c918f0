/*
 * Keeps tiles in a last-in, first-out list: push adds a tile, and pop returns the latest one, or
 * null when the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileCarrier : MonoBehaviour {

    List<Tile> cachedTiles;
    void Awake(){
        cachedTiles = new List<Tile>();
    }

    public void push(Tile _t){
        cachedTiles.Add(_t);
    }

    public Tile pop(){
        if(cachedTiles == null || cachedTiles.Count <= 0){
            return null;
        }

        Tile t = cachedTiles[cachedTiles.Count-1];
        cachedTiles.Remove(t);
        return t;
    }

    void OnDestroy(){
        cachedTiles.Clear();
    }

}
