/*
 * Serializable pair of a sorting layer name and an integer sorting order.
 */
using ObvoLin;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelvaTor
{
    [Serializable]
    public struct GameActorLayerData
    {
        [SortingLayer]
        public string SortingLayer;
        public int SortingOrder;
    }
}
