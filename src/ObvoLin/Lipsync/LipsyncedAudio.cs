/*
 * Holds frame-stamped animation tracks for one audio clip: lip shapes, expressions, eye darts and
 * gestures, each kept as a list sorted by Frame. SetLanguage must run first, because it points the
 * public list properties at either a matching LocalizedLipsync or the default serialized lists.
 * Until then those properties are null. During playback, a time in seconds is turned into a frame
 * with FramesPerSecond, and the ShouldUpdate methods find the entry that covers that frame. The
 * Get methods then read that entry and store its index as a cursor, so the next scan starts from
 * it. The editing methods add, remove or re-sort entries and keep each list ordered by Frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ObvoLin.Lipsync
{
	/// <summary>
	/// Every lookup below scans forward from a cursor and stops early, so the results are only
	/// correct while each list stays sorted by Frame.
	/// </summary>
	public class LipsyncedAudio : ScriptableObject
	{
		public bool HoldLips;
		public float HoldLipsTime = -1;

		public bool HoldExpression;
		public float HoldExpressionTime = -1;

		public bool GoToExpression;

		public bool SeperateMouth;

		/// <summary>
		/// These are the default-language tracks saved with the asset; SetLanguage falls back to
		/// them when no localized entry has a matching LanguageCode.
		/// </summary>
		[SerializeField]
		List<TimeStampLips> LipList = new List<TimeStampLips>();
		[SerializeField]
		List<TimeStampExpression> ExpressionList = new List<TimeStampExpression>();
		[SerializeField]
		List<TimeStampEyeDart> EyeDartList = new List<TimeStampEyeDart>();
		[SerializeField]
		List<TimeStampGesture> GestureList = new List<TimeStampGesture>();

		/// <summary>
		/// Per-language track sets, searched by exact LanguageCode in SetLanguage.
		/// </summary>
		[SerializeField]
		List<LocalizedLipsync> _localizedLipsyncs = new List<LocalizedLipsync>();

		public float HoldDartTime = -1;
		public float Delay;

		/// <summary>
		/// Every conversion between seconds and frames uses this rate, and length divides by it.
		/// </summary>
		public int FramesPerSecond = 30;

		/// <summary>
		/// These are runtime playback cursors. They are private and have no SerializeField
		/// attribute, so Unity does not save them.
		/// </summary>
		int m_lastLipIndex = 0;
		int m_lastExpIndex = 0;
		int m_lastEyeDartIndex = 0;
		int m_lastGestureIndex = 0;

		[MoodDefinition]
		public int Expression;
		[MouthDefinition]
		public int Mouth;

		public bool BlockBlinking;

		public string Transcript;

		public float length
		{
			// The clip ends one frame after the last lip entry: a last Frame of 59 at 30 fps gives
			// (59 + 1) / 30 = 2.0 seconds. With no lip entries it returns 0.
			get { return lipList.Count > 0 ? (float)(lipList[lipList.Count - 1].Frame + 1) / FramesPerSecond : 0; }
		}

		/// <summary>
		/// This field is not serialized, so it stays null until SetLanguage runs, and every lip
		/// member that reads lipList needs that call first.
		/// </summary>
		[NonSerialized]
		List<TimeStampLips> _lipList = null;
		public List<TimeStampLips> lipList
		{
			get
			{
				return _lipList;
			}
		}
		[NonSerialized]
		List<TimeStampExpression> _expressionList = null;
		public List<TimeStampExpression> expressionList
		{
			get
			{
				return _expressionList;
			}
		}
		[NonSerialized]
		List<TimeStampEyeDart> _eyeDartList = null;
		public List<TimeStampEyeDart> eyeDartList
		{
			get
			{
				return _eyeDartList;
			}
		}
		[NonSerialized]
		List<TimeStampGesture> _gestureList = null;
		public List<TimeStampGesture> gestureList
		{
			get
			{
				return _gestureList;
			}
		}
		/// <summary>
		/// Picks the first localized set whose LanguageCode equals key; any other key, including
		/// one with no match, selects the default lists.
		/// </summary>
		public void SetLanguage(string key)
		{
			var lang = _localizedLipsyncs.Find(item => item.LanguageCode == key);
			if (lang != null)
			{
				// The list references are shared, not copied, so adds, removals and sorts made
				// through these properties change the chosen language's stored lists directly.
				_lipList = lang.LipList;
				_expressionList = lang.ExpressionList;
				_eyeDartList = lang.EyeDartList;
				_gestureList = lang.GestureList;
			}
			else
			{
				_lipList = LipList;
				_expressionList = ExpressionList;
				_eyeDartList = EyeDartList;
				_gestureList = GestureList;
			}
		}

		#region Lips

		public int SecondsToFrame(float seconds)
		{
			// This floors the result, so 1.25 s at 30 fps gives 37.5, which becomes frame 37.
			return Mathf.FloorToInt(seconds * FramesPerSecond);
		}

		public int MaxFrames(float clipLength)
		{
			// This gives the index of the last whole frame: a 2.0 s clip at 30 fps floors to 60
			// and returns 59. A clip of 0 s returns 0, never -1.
			return Mathf.Max(0, RoundSecondsToFrame(clipLength, true) - 1);
		}

		public int RoundSecondsToFrame(float seconds, bool roundDown = false)
		{
			// By default this rounds to the nearest frame, so 1.26 s at 30 fps gives 37.8 and
			// returns 38. With roundDown set, it returns 37.
			return roundDown ? Mathf.FloorToInt(seconds * FramesPerSecond) : Mathf.RoundToInt(seconds * FramesPerSecond);
		}

		/// <summary>
		/// Sets the lip, expression and eye-dart cursors to entry. The default of -1 makes the next
		/// lip scan start from the first entry and treat any entry found as a change.
		/// </summary>
		public void OnStartLipsync(int entry = -1)
		{
			m_lastLipIndex = entry;
			m_lastExpIndex = entry;
			m_lastEyeDartIndex = entry;
		}

		public TimeStampLips AddLips(int frame, byte lips)
		{
			TimeStampLips ts;
			int index;
			// If an entry already sits on this exact frame, that entry is returned as it is, and
			// the lips argument is not applied to it.
			if (IsLipTimeOverlaping(out index, frame))
			{
				ts = lipList[index];
			}
			else
			{
				ts = new TimeStampLips();
				ts.LipID = lips;
				ts.Frame = frame;
				lipList.Add(ts);
				// Re-sorting after the append keeps the new entry in frame order, which the
				// forward scans depend on.
				sortLipList();
			}
			SaveAsset();
			return ts;
		}

		/// <summary>
		/// Only an exact Frame match counts here; lip entries have no length.
		/// </summary>
		public bool IsLipTimeOverlaping(out int index, int frame)
		{
			for (int i = 0; i < lipList.Count; i++)
			{
				if (lipList[i].Frame == frame)
				{
					index = i;
					return true;
				}
			}
			index = -1;
			return false;
		}

		/// <summary>
		/// A lip entry spans from its own Frame up to the next entry's Frame. With entries at
		/// frames 0, 10 and 20 and a frame of 15, the scan from 0 returns 1. The last entry is
		/// open-ended.
		/// </summary>
		int GetCurrentLipIndex(int frame, int prev)
		{
			int current = prev;
			if (prev == -1)
				prev = 0;

			for (int i = prev; i < lipList.Count; i++)
			{
				if (i < lipList.Count - 1)
				{
					if (frame >= lipList[i].Frame && frame < lipList[i + 1].Frame)
					{
						return i;
					}
				}
				else
				{
					if (frame >= lipList[i].Frame)
					{
						return i;
					}
				}
			}
			// This is reached only when no entry covers the frame, for example a frame before the
			// first entry while prev is -1, and then it returns the incoming prev unchanged.
			return current;
		}

		public bool ShouldUpdateLips(float time, out int index)
		{
			if (lipList.Count == 0)
			{
				index = 0;
				return false;
			}
			int frame = SecondsToFrame(time);
			int prev = m_lastLipIndex;
			// The cursor is cleared when it points past the end of the list or at an entry after
			// the frame, which happens after a backward seek. The scan then restarts at 0 instead
			// of finding nothing.
			if (m_lastLipIndex >= 0 && (m_lastLipIndex > lipList.Count - 1 || lipList[m_lastLipIndex].Frame > frame))
				m_lastLipIndex = -1;

			int i = GetCurrentLipIndex(frame, m_lastLipIndex);
			index = i;
			// Compared against the index before the reset, so a seek that lands on the same entry
			// reports no change. A -1 result, before the first entry, never triggers an update.
			return i != prev && i >= 0;
		}

		/// <summary>
		/// Same test as above, but with a cursor held by the caller; m_lastLipIndex is neither read
		/// nor changed.
		/// </summary>
		public bool ShouldUpdateLips(float time, int current, out int index)
		{
			if (lipList.Count == 0)
			{
				index = 0;
				return false;
			}
			int frame = SecondsToFrame(time);
			int prev = current;
			if (current >= 0 && (current > lipList.Count - 1 || lipList[current].Frame > frame))
				current = -1;

			int i = GetCurrentLipIndex(frame, current);
			index = i;
			return i != prev && i >= 0;
		}

		public byte GetLipsByte(int index)
		{
			// Reading an entry moves the lip cursor to it, so the next parameterless
			// ShouldUpdateLips compares against this index.
			m_lastLipIndex = index;
			return lipList[index].LipID;
		}

		public byte GetLastLipsByte()
		{
			// Returns 0xFF when the list is null or empty.
			if (lipList != null && lipList.Count > 0)
				return lipList[lipList.Count - 1].LipID;
			else
				return 0xFF;
		}

		public TimeStampLips GetNextLips(int i)
		{
			// Passing -1 returns the first entry whenever the list is not empty, because -1 is
			// less than Count - 1.
			if (i < lipList.Count - 1)
				return lipList[i + 1];
			else
				return null;
		}

		public void RemoveLips(int index)
		{
			// Later entries shift down by one, so any index a caller holds past this point now
			// refers to a different entry.
			lipList.RemoveAt(index);
			sortLipList();
			SaveAsset();
		}

		/// <summary>
		/// Call this after changing an entry's Frame. It restores the order and returns the entry's
		/// new position, or -1 if the entry is not in the list.
		/// </summary>
		public int SortAndUpdateLipIndex(TimeStampLips st)
		{
			sortLipList();
			return lipList.IndexOf(st);
		}

		void sortLipList()
		{
			// List.Sort is not stable, so entries that share a frame may swap places; AddLips
			// avoids such duplicates.
			lipList.Sort(new LipOrdering());
		}

		class LipOrdering : IComparer<TimeStampLips>
		{
			int IComparer<TimeStampLips>.Compare(TimeStampLips x, TimeStampLips y)
			{
				return x.Frame.CompareTo(y.Frame);
			}
		}

		#endregion

		#region Expression

		public void SaveAsset()
		{
		}

		public TimeStampExpression AddExpression(int frame, int exp, float pupilSize, float mix, int mouthSet)
		{
			TimeStampExpression ts;
			int index;
			// The new entry is tested as the span from frame to frame + 1. With an existing entry
			// at 10 with Length 5, a new entry at 9 or at 15 finds that entry and returns it,
			// while 16 does not.
			if (IsExpressionTimeOverlaping(out index, -1, frame, 1))
			{
				ts = expressionList[index];
			}
			else
			{
				ts = new TimeStampExpression();
				ts.ExpressionID = exp;
				ts.Frame = frame;
				ts.PupilSize = pupilSize;
				ts.MixDuration = mix;
				ts.MouthSet = -1;
				expressionList.Add(ts);
				sortExpressionList();
			}
			SaveAsset();
			return ts;
		}

		/// <summary>
		/// Both spans are closed intervals, [frame, frame + length] and [Frame, Frame + Length], so
		/// spans that only touch at an end frame still count as overlapping.
		/// </summary>
		public bool IsExpressionTimeOverlaping(out int index, int skipIndex, int frame, int length)
		{
			int endFrame = frame + length;
			for (int i = 0; i < expressionList.Count; i++)
			{
				// skipIndex is an index into the list, not a frame. It skips the entry being
				// moved so that the entry is not matched against itself; -1 skips nothing.
				if (skipIndex >= 0 && skipIndex == i) continue;
				int otherStart = expressionList[i].Frame;
				int otherEnd = expressionList[i].Frame + expressionList[i].Length;
				// The four checks cover every arrangement: either start or end of the new span
				// lies inside the existing one, or the existing span's start or end lies inside
				// the new one.
				if (frame >= otherStart && frame <= otherEnd || endFrame >= otherStart && endFrame <= otherEnd || otherStart >= frame && otherStart <= endFrame || otherEnd >= frame && otherEnd <= endFrame)
				{
					index = i;
					return true;
				}
			}
			index = -1;
			return false;
		}

		/// <summary>
		/// This keeps the last entry whose start is at or before the frame, even after its Length
		/// has ended. With entries at 0 (Length 5) and 10, frame 7 returns 0, so the earlier
		/// expression is held until the next one starts.
		/// </summary>
		int GetCurrentExpressionIndex(int frame, int prev)
		{
			int current = prev;
			if (prev == -1)
				prev = 0;
			
			for (int i = prev; i < expressionList.Count; i++)
			{
				if (frame >= expressionList[i].Frame)
				{
					if (frame < expressionList[i].Frame + expressionList[i].Length)
					{
						current = i;
						break;
					}
					else
					{
						current = i;
					}
				}
				else
				{
					break;
				}
			}
			return current;
		}
		public bool ShouldUpdateExpression(float time, int current, out int index)
		{
			if (expressionList.Count == 0)
			{
				index = 0;
				return false;
			}
			int frame = SecondsToFrame(time);
			int prev = current;
			// This uses the same backward-seek reset as the lip version, so a scan after a rewind
			// starts again from the first entry.
			if (current >= 0 && (current > expressionList.Count - 1 || expressionList[current].Frame > frame))
				current = -1;

			int i = GetCurrentExpressionIndex(frame, current);
			index = i;
			return (i != prev && i >= 0);
		}

		public int GetExpressionID(int index)
		{
			// Like GetExpression, this moves the expression cursor that GetExpressionStamp starts
			// from.
			m_lastExpIndex = index;
			return expressionList[index].ExpressionID;
		}
		public TimeStampExpression GetExpression(int index)
		{
			m_lastExpIndex = index;
			return expressionList[index];
		}
		public float GetPupilSize(int index)
		{
			// Unlike the other getters, this one leaves the cursor unchanged.
			return expressionList[index].PupilSize;
		}

		public TimeStampExpression GetLastExpression()
		{
			if (expressionList != null && expressionList.Count > 0)
				return expressionList[expressionList.Count - 1];
			else
				return null;
		}

		public float GetLastPupil()
		{
			// Returns 1f when there are no expressions.
			if (expressionList != null && expressionList.Count > 0)
				return expressionList[expressionList.Count - 1].PupilSize;
			else
				return 1f;
		}

		/// <summary>
		/// This ignores Length and treats the next entry's start as the boundary: with entries at 0
		/// and 10, frame 7 returns entry 0. A frame before the first entry returns null.
		/// </summary>
		public TimeStampExpression GetExpressionStamp(float time)
		{
			int frame = SecondsToFrame(time);
			// Here the reset goes to 0 rather than -1, because this loop tests each range directly
			// instead of relying on a separate index finder.
			if (m_lastExpIndex < 0 || m_lastExpIndex > expressionList.Count - 1 || expressionList[m_lastExpIndex].Frame > frame)
				m_lastExpIndex = 0;

			for (int i = m_lastExpIndex; i < expressionList.Count; i++)
			{
				if (i < expressionList.Count - 1)
				{
					if (frame >= expressionList[i].Frame && frame < expressionList[i + 1].Frame)
					{
						m_lastExpIndex = i;
						return expressionList[i];
					}
				}
				else
				{
					if (frame >= expressionList[i].Frame)
					{
						m_lastExpIndex = i;
						return expressionList[i];
					}
				}
			}
			return null;
		}

		public TimeStampExpression GetNextExpression(int i)
		{
			if (i < expressionList.Count - 1)
				return expressionList[i + 1];
			else
				return null;
		}

		public void RemoveExpression(int index)
		{
			expressionList.RemoveAt(index);
			sortExpressionList();
			SaveAsset();
		}

		public int SortAndUpdateExpressionIndex(TimeStampExpression st)
		{
			sortExpressionList();
			return expressionList.IndexOf(st);
		}

		void sortExpressionList()
		{
			expressionList.Sort(new ExpressionOrdering());
		}

		class ExpressionOrdering : IComparer<TimeStampExpression>
		{
			int IComparer<TimeStampExpression>.Compare(TimeStampExpression x, TimeStampExpression y)
			{
				return x.Frame.CompareTo(y.Frame);
			}
		}

		#endregion
		#region EyeDart

		/// <summary>
		/// A new dart is always created as LookType.Dart. An existing entry whose span touches
		/// [frame, frame + 1] is returned unchanged instead of adding a new one.
		/// </summary>
		public TimeStampEyeDart AddEyeDart(int frame)
		{
			TimeStampEyeDart ts;
			int index;
			if (IsEyeDartTimeOverlaping(out index, -1, frame, 1))
			{
				ts = eyeDartList[index];
			}
			else
			{
				ts = new TimeStampEyeDart();
				ts.Type = LookType.Dart;
				ts.Frame = frame;
				eyeDartList.Add(ts);
				sortEyeDartList();
			}
			SaveAsset();
			return ts;
		}

		/// <summary>
		/// This is the same closed-interval test as IsExpressionTimeOverlaping, applied to eye
		/// darts; skipIndex is again a list index.
		/// </summary>
		public bool IsEyeDartTimeOverlaping(out int index, int skipIndex, int frame, int length)
		{
			int endFrame = frame + length;
			for (int i = 0; i < eyeDartList.Count; i++)
			{
				if (skipIndex >= 0 && skipIndex == i) continue;
				int otherStart = eyeDartList[i].Frame;
				int otherEnd = eyeDartList[i].Frame + eyeDartList[i].Length;
				if (frame >= otherStart && frame <= otherEnd || endFrame >= otherStart && endFrame <= otherEnd || otherStart >= frame && otherStart <= endFrame || otherEnd >= frame && otherEnd <= endFrame)
				{
					index = i;
					return true;
				}
			}
			index = -1;
			return false;
		}

		/// <summary>
		/// As with expressions, a dart whose Length has ended stays current until a later dart's
		/// start is reached.
		/// </summary>
		int GetCurrentEyeDartIndex(int frame, int prev)
		{
			int current = prev;
			if (prev == -1)
				prev = 0;

			for (int i = prev; i < eyeDartList.Count; i++)
			{
				if (frame >= eyeDartList[i].Frame)
				{
					if (frame < eyeDartList[i].Frame + eyeDartList[i].Length)
					{
						current = i;
						break;
					}
					else
					{
						current = i;
					}
				}
				else
				{
					break;
				}
			}
			return current;
		}

		/// <summary>
		/// This returns true only when the covering dart's index differs from current and is not
		/// -1.
		/// </summary>
		public bool ShouldUpdateEyeDart(float time, int current, out int index)
		{
			if (eyeDartList.Count == 0)
			{
				index = 0;
				return false;
			}
			int frame = SecondsToFrame(time);
			int prev = current;
			if (current >= 0 && (current > eyeDartList.Count - 1 || eyeDartList[current].Frame > frame))
				current = -1;

			int i = GetCurrentEyeDartIndex(frame, current);
			index = i;
			return i != prev && i >= 0;
		}

		public LookType GetEyeDartType(int index)
		{
			// Moves the cursor that GetEyeDartStamp resumes from.
			m_lastEyeDartIndex = index;
			return eyeDartList[index].Type;
		}
		public TimeStampEyeDart GetEyeDart(int index)
		{
			m_lastEyeDartIndex = index;
			return eyeDartList[index];
		}

		public TimeStampEyeDart GetLastEyeDart()
		{
			if (eyeDartList != null && eyeDartList.Count > 0)
				return eyeDartList[eyeDartList.Count - 1];
			else
				return null;
		}

		/// <summary>
		/// This walks the darts with the next dart's start as the boundary, and returns null before
		/// the first dart.
		/// </summary>
		public TimeStampEyeDart GetEyeDartStamp(float time)
		{
			int frame = SecondsToFrame(time);
			if (m_lastEyeDartIndex < 0 || m_lastEyeDartIndex > eyeDartList.Count - 1 || eyeDartList[m_lastEyeDartIndex].Frame > frame)
				m_lastEyeDartIndex = 0;

			for (int i = m_lastEyeDartIndex; i < eyeDartList.Count; i++)
			{
				if (i < eyeDartList.Count - 1)
				{
					if (frame >= eyeDartList[i].Frame && frame < eyeDartList[i + 1].Frame)
					{
						m_lastEyeDartIndex = i;
						return eyeDartList[i];
					}
				}
				else
				{
					if (frame >= eyeDartList[i].Frame)
					{
						m_lastEyeDartIndex = i;
						return eyeDartList[i];
					}
				}
			}
			return null;
		}

		public TimeStampEyeDart GetNextEyeDart(int i)
		{
			if (i < eyeDartList.Count - 1)
				return eyeDartList[i + 1];
			else
				return null;
		}

		public void RemoveEyeDart(int index)
		{
			eyeDartList.RemoveAt(index);
			sortEyeDartList();
			SaveAsset();
		}

		public int SortAndUpdateEyeDartIndex(TimeStampEyeDart st)
		{
			sortEyeDartList();
			return eyeDartList.IndexOf(st);
		}

		void sortEyeDartList()
		{
			eyeDartList.Sort(new EyeDartOrdering());
		}

		class EyeDartOrdering : IComparer<TimeStampEyeDart>
		{
			int IComparer<TimeStampEyeDart>.Compare(TimeStampEyeDart x, TimeStampEyeDart y)
			{
				return x.Frame.CompareTo(y.Frame);
			}
		}

		#endregion
		#region Gesture

		/// <summary>
		/// An overlapping gesture within [frame, frame + 1] is returned as it is; otherwise a new
		/// one is added with the given ID and mix, and the list is re-sorted.
		/// </summary>
		public TimeStampGesture AddGesture(int frame, int gestureID, float mix)
		{
			TimeStampGesture ts;
			int index;
			if (IsGestureTimeOverlaping(out index, -1, frame, 1))
			{
				ts = gestureList[index];
			}
			else
			{
				ts = new TimeStampGesture();
				ts.GestureID = gestureID;
				ts.Frame = frame;
				ts.MixDuration = mix;
				gestureList.Add(ts);
				sortGestureList();
			}
			SaveAsset();
			return ts;
		}

		/// <summary>
		/// This uses the same closed-interval overlap rules as the expression and eye-dart
		/// versions.
		/// </summary>
		public bool IsGestureTimeOverlaping(out int index, int skipIndex, int frame, int length)
		{
			int endFrame = frame + length;
			for (int i = 0; i < gestureList.Count; i++)
			{
				if (skipIndex >= 0 && skipIndex == i) continue;
				int otherStart = gestureList[i].Frame;
				int otherEnd = gestureList[i].Frame + gestureList[i].Length;
				if (frame >= otherStart && frame <= otherEnd || endFrame >= otherStart && endFrame <= otherEnd || otherStart >= frame && otherStart <= endFrame || otherEnd >= frame && otherEnd <= endFrame)
				{
					index = i;
					return true;
				}
			}
			index = -1;
			return false;
		}

		/// <summary>
		/// A finished gesture stays current until the next gesture's Frame is reached.
		/// </summary>
		int GetCurrentGestureIndex(int frame, int prev)
		{
			int current = prev;
			if (prev == -1)
				prev = 0;

			for (int i = prev; i < gestureList.Count; i++)
			{
				if (frame >= gestureList[i].Frame)
				{
					if (frame < gestureList[i].Frame + gestureList[i].Length)
					{
						current = i;
						break;
					}
					else
					{
						current = i;
					}
				}
				else
				{
					break;
				}
			}
			return current;
		}

		/// <summary>
		/// The cursor is cleared to -1 when it points past the list or beyond the frame, which
		/// restarts the scan from the first gesture.
		/// </summary>
		public bool ShouldUpdateGesture(float time, int current, out int index)
		{
			if (gestureList.Count == 0)
			{
				index = 0;
				return false;
			}
			int frame = SecondsToFrame(time);
			int prev = current;
			if (current >= 0 && (current > gestureList.Count - 1 || gestureList[current].Frame > frame))
				current = -1;

			int i = GetCurrentGestureIndex(frame, current);
			index = i;
			return i != prev && i >= 0;
		}
		
		public int GetGestureID(int index)
		{
			m_lastGestureIndex = index;
			return gestureList[index].GestureID;
		}
		public TimeStampGesture GetGesture(int index)
		{
			m_lastGestureIndex = index;
			return gestureList[index];
		}
		
		public TimeStampGesture GetLastGesture()
		{
			if (gestureList != null && gestureList.Count > 0)
				return gestureList[gestureList.Count - 1];
			else
				return null;
		}

		/// <summary>
		/// This resumes from m_lastGestureIndex, which GetGestureID and GetGesture set, and resets
		/// it to 0 on a backward seek. It returns null before the first gesture.
		/// </summary>
		public TimeStampGesture GetGestureStamp(float time)
		{
			int frame = SecondsToFrame(time);
			if (m_lastGestureIndex > gestureList.Count - 1 || gestureList[m_lastGestureIndex].Frame > frame)
				m_lastGestureIndex = 0;

			for (int i = m_lastGestureIndex; i < gestureList.Count; i++)
			{
				if (i < gestureList.Count - 1)
				{
					if (frame >= gestureList[i].Frame && frame < gestureList[i + 1].Frame)
					{
						m_lastGestureIndex = i;
						return gestureList[i];
					}
				}
				else
				{
					if (frame >= gestureList[i].Frame)
					{
						m_lastGestureIndex = i;
						return gestureList[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// As with the other tracks, passing -1 returns the first gesture when the list is not
		/// empty.
		/// </summary>
		public TimeStampGesture GetNextGesture(int i)
		{
			if (i < gestureList.Count - 1)
				return gestureList[i + 1];
			else
				return null;
		}

		public void RemoveGesture(int index)
		{
			gestureList.RemoveAt(index);
			sortGestureList();
			SaveAsset();
		}

		/// <summary>
		/// After a gesture's Frame is edited, this re-sorts the list and returns the gesture's new
		/// index, or -1 if it is absent.
		/// </summary>
		public int SortAndUpdateGestureIndex(TimeStampGesture st)
		{
			sortGestureList();
			return gestureList.IndexOf(st);
		}

		void sortGestureList()
		{
			gestureList.Sort(new GestureOrdering());
		}

		class GestureOrdering : IComparer<TimeStampGesture>
		{
			int IComparer<TimeStampGesture>.Compare(TimeStampGesture x, TimeStampGesture y)
			{
				return x.Frame.CompareTo(y.Frame);
			}
		}

		#endregion

		/// <summary>
		/// One language's full set of tracks; SetLanguage selects it when LanguageCode exactly
		/// equals the requested key.
		/// </summary>
		[Serializable]
		public class LocalizedLipsync
		{
			public string LanguageCode;
			public string Transcript;
			public List<TimeStampLips> LipList = new List<TimeStampLips>();
			public List<TimeStampExpression> ExpressionList = new List<TimeStampExpression>();
			public List<TimeStampEyeDart> EyeDartList = new List<TimeStampEyeDart>();
			public List<TimeStampGesture> GestureList = new List<TimeStampGesture>();
		}
	}
}
