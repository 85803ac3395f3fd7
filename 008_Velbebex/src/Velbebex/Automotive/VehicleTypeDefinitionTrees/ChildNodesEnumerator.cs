/*
 * Walks a singly linked chain of sibling nodes, starting at a given first node and following
 * NextSibling until it reaches null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Velbebex.Automotive.VehicleTypeDefinitionTrees
{
    public class ChildNodesEnumerator : IEnumerator, IEnumerator<NamedNode>
    {
        private bool mIsDisposed;
        /// <summary>
        /// Set by Reset so that the next MoveNext moves onto the first node instead of advancing
        /// from mCurrent.
        /// </summary>
        private bool mIsReset;
        private NamedNode mFirstNode;
        private NamedNode mCurrent;

        public ChildNodesEnumerator(NamedNode firstNode)
        {
            mFirstNode = firstNode;
            Reset();
        }

        #region IEnumerator Members

        /// <summary>
        /// Null before the first MoveNext and after the end of the chain.
        /// </summary>
        public object Current => mCurrent;

        NamedNode IEnumerator<NamedNode>.Current => mCurrent;

        public bool MoveNext()
        {
            if (mIsReset)
            {
                mCurrent = mFirstNode;
                mIsReset = false;
            }
            else if (mCurrent != null)
            {
                mCurrent = mCurrent.NextSibling;
            }

            // With a null first node the first call returns false. Past the end mCurrent stays
            // null, so later calls keep returning false until Reset.
            return mCurrent != null;
        }

        public void Reset()
        {
            mCurrent = null;
            mIsReset = true;
        }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose only drops the node references; a second call stops at this guard.
            if (mIsDisposed) return;

            if (disposing)
            {
                // cleanup managed resources
                mFirstNode = null;
                mCurrent = null;
            }

            mIsDisposed = true;
        }
        #endregion IDisposable
    }
}
