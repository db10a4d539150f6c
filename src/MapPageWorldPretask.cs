/*
 * Defines a ConnectionTask subclass with only an empty constructor and no members of its own.
 */
using HgModel;
using UnityEngine;

public class MapPageWorldPretask : ConnectionTask {

    public MapPageWorldPretask() {
    }
}
