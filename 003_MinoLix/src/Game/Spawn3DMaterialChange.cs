/*
 * Wraps one material slot of a Spawn3D as an owner-and-index pair, forwarding material reads and
 * changes to that slot, and runs coroutines on the SystemManager instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MinoLix.Game
{
    public class Spawn3DMaterialChange : ICoroutineHelper
    {
        public Spawn3D Owner
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        public Spawn3DMaterialChange(Spawn3D owner, int index)
        {
            Owner = owner;
            Index = index;
        }

        public UnityEngine.Coroutine StartCoroutine(IEnumerator routine)
        {
            return SystemManager.Instance().StartCoroutine(routine);
        }

        /// <summary>
        /// Requires a non-null Owner, whereas GetMaterial returns null when Owner is null.
        /// </summary>
        public bool ChangeMaterial(EmMaterial mat)
        {
            return Owner.ChangeMaterial(mat, Index);
        }

        public EmMaterial GetMaterial()
        {
            if (Owner != null)
            {
                return Owner.GetPartMaterial(Index);
            }

            return null;
        }
    }
}
