/*
 * Stores a snapshot of a doll's pose in a ScriptableObject: the root's position and z rotation,
 * plus the world position and z angle of named parts, kept in three parallel lists that share an
 * index. Save clears and refills the lists, putting an active arrow end first under the name
 * "arrow" and then walking the DollPart hierarchy. Set moves the root, shows or hides the arrow
 * end, and places each named transform it finds anywhere under the doll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DollPose : ScriptableObject
{
    [SerializeField, HideInInspector]
    private Vector3 _position;

    [SerializeField, HideInInspector]
    private float _angle;

    [SerializeField, HideInInspector]
    private List<string> _names = new List<string>();

    [SerializeField, HideInInspector]
    private List<Vector3> _positions = new List<Vector3>();

    [SerializeField, HideInInspector]
    private List<float> _angles = new List<float>();

    /// <summary>
    /// Clearing all three lists together keeps their indexes aligned.
    /// </summary>
    public void Save(Doll doll)
    {
        _names.Clear();
        _positions.Clear();
        _angles.Clear();

        _position = doll.transform.position;
        _angle = doll.transform.eulerAngles.z;

        if (doll.ArrowEnd != null && doll.ArrowEnd.gameObject.activeSelf)
        {
            _names.Add("arrow");

            _positions.Add(doll.ArrowEnd.transform.position);
            _angles.Add(doll.ArrowEnd.transform.eulerAngles.z);
        }

        SaveParts(doll.transform);
    }

    public void Set(Doll doll)
    {
        doll.transform.position = _position;
        doll.transform.eulerAngles = new Vector3(0, 0, _angle);

        if (doll.ArrowEnd != null)
        {
            // Save only ever puts "arrow" at index 0, so the first name tells whether the arrow
            // was active when the pose was saved.
            if (_names[0] == "arrow")
            {
                doll.ArrowEnd.gameObject.SetActive(true);

                doll.ArrowEnd.transform.position = _positions[0];
                doll.ArrowEnd.transform.eulerAngles = new Vector3(0, 0, _angles[0]);
            }
            else
            {
                doll.ArrowEnd.gameObject.SetActive(false);
            }
        }

        for (var i = 0; i < _names.Count; i++)
        {
            var child = GetChild(doll.transform, _names[i]);

            // Names with no matching transform under the doll are skipped.
            if (child == null)
                continue;

            child.position = _positions[i];
            child.eulerAngles = new Vector3(0, 0, _angles[i]);
        }
    }

    private void SaveParts(Transform transform)
    {
        for (var i = 0; i < transform.childCount; i++)
        {
            var part = transform.GetChild(i).GetComponent<DollPart>();

            // Descent stops at any child without a DollPart, so parts below it are not saved.
            if (part == null)
                continue;

            // A repeated name reuses its first slot, so the last part visited with that name wins.
            if (!_names.Contains(part.name))
            {
                _names.Add(part.name);

                _positions.Add(Vector3.zero);
                _angles.Add(0);
            }

            var index = _names.IndexOf(part.name);

            _positions[index] = part.transform.position;
            _angles[index] = part.transform.eulerAngles.z;

            SaveParts(part.transform);
        }
    }

    private Transform GetChild(Transform parent, string childName)
    {
        // The search includes the parent itself and returns the first transform whose name
        // matches.
        var parts = parent.GetComponentsInChildren<Transform>();

        for (var i = 0; i < parts.Length; i++)
        {
            if (parts[i].name == childName)
            {
                return parts[i];
            }
        }

        return null;
    }
}
