/*
 * Serializable containers for queued conversations, per-conversation node status and active
 * conversation snapshots. ConversationDatabase fills ConversationSaveData with the conversation ID
 * in I, sets ST to true, and stores the bit-packed node display flags in S. The two copy
 * constructors give the copy its own arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ObvoLin.Audio;

namespace ObvoLin.DialogSystem {
    public class QueuedConversationData {
        public Conversation Conversation;
        public Conversation.StartType StartType;
        public int Entry;
        public int Priority;
        public bool Save = true;
    }

    [Serializable]
    public class QueuedConversationSaveData {
        public int I;
        public int E;
        public Conversation.StartType S;
    }

    [Serializable]
    public class ConversationSaveData {
        public bool ST;
        public int I;
        /// <summary>
        /// Defaults to an empty array rather than null. A conversation saved with no node bits
        /// therefore loads as a zero-length BitArray, which only sets the started flags.
        /// </summary>
        public int[] S = new int[0];
    }

    [Serializable]
    public class ActiveConversationSaveData {
        public float T;
        public int I;
        public NodeSaveData[] N;
        public int[] P;
        public int C;
        public int PR;
        public int DT;
        public Inventory.ItemData IT;

        public ActiveConversationSaveData() {

        }

        /// <summary>
        /// Both copyFrom.P and copyFrom.N must be non-null, because their lengths are read. The
        /// copy gets fresh arrays and fresh NodeSaveData objects, so editing it leaves the source
        /// unchanged.
        /// </summary>
        public ActiveConversationSaveData(ActiveConversationSaveData copyFrom) {
            T = copyFrom.T;
            I = copyFrom.I;
            N = copyFrom.CopyNodeData();
            P = new int[copyFrom.P.Length];
            copyFrom.P.CopyTo(P, 0);
            C = copyFrom.C;
            PR = copyFrom.PR;
            IT = copyFrom.IT;
        }

        public NodeSaveData[] CopyNodeData() {
            NodeSaveData[] copyData = new NodeSaveData[N.Length];
            for(int i = 0; i < N.Length; i++) {
                copyData[i] = new NodeSaveData(N[i]);
            }
            return copyData;
        }
    }

    [Serializable]
    public class NodeSaveData {
        public int I;
        public float T;
        public bool M;
        public string B;
        /// <summary>
        /// The branch this one waits for after being interrupted; null or empty when not interrupted.
        /// The copy constructor does not copy it either.
        /// </summary>
        public string W;

        public NodeSaveData() {

        }

        public NodeSaveData(NodeSaveData copyFrom) {
            I = copyFrom.I;
            T = copyFrom.T;
            M = copyFrom.M;
        }
    }
}
