/*
 * Holds the state of one area load request: its load status, the entry point to arrive at, a scrub
 * offset, the focus type, spawn flags and the action to run when loading finishes.
 */
using ObvoLin.Save;

namespace MelvaTor
{
    public class AreaLoadInfo
    {

        public bool areaEverVisited { get; private set; }
        /// <summary>
        /// True both when the area was already loaded and when a load has just completed.
        /// </summary>
        public bool loaded => status == AreaLoadStatus.AlreadyLoaded || status == AreaLoadStatus.FinishedLoading;
        public AreaLoadStatus status;
        public string entrypoint = "";
        public float scrubForward = 0f;
        public FocusType focusType;

        public bool initSpawn;
        public bool debugSpawn;

        public AreaLoadFinishAction finishAction;

        public AreaLoadInfo(AreaLoadFinishAction finish, string e = "")
        {
            entrypoint = e;
            finishAction = finish;
        }
    }

}
