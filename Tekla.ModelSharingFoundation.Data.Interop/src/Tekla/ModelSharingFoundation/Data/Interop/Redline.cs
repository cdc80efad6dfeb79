/*
 * Wraps one native redline: a CRedline holding 2D and 3D lines, text and a projection, plus the
 * symbol ID under which it was added to a redlining kit. RedlineLibrary creates it with the
 * library's kit pointer, and the caller fills it through the public Add and Set methods. When the
 * library applies a state, it calls CreateRedlineSymbol and GetRedlineSymbolID, and the two flags
 * tell it which extra steps to run. The CRedline is owned here and freed on Dispose, while the kit
 * pointer is only borrowed and nulled.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class Redline : IDisposable
    {
        /// <summary>
        /// Borrowed from RedlineLibrary. It is never deleted here, only set to null on release.
        /// </summary>
        private unsafe RedliningZkit* m_pRedliningZkit;
        /// <summary>
        /// Stays REDLINE_ZKIT_INVALID_ID until CreateRedlineSymbol stores the ID returned by
        /// AddRedline.
        /// </summary>
        private RedlineZkitID m_redlineSymbolID;
        /// <summary>
        /// The owned native redline. MergeRedlines or CloneRedline builds it in a raw block, and
        /// ReleaseNativeObjects frees it.
        /// </summary>
        private unsafe CRedline* m_pRedline;
        private bool m_segment2Added;
        private bool m_text2Set;

        internal unsafe Redline(RedliningZkit* pRedliningZkit, CRedline* fromCRedline)
        {
            m_pRedliningZkit = pRedliningZkit;
            m_redlineSymbolID = RedlineZkitID.REDLINE_ZKIT_INVALID_ID;
            m_segment2Added = false;
            m_text2Set = false;
            // If MergeRedlines throws, constructed stays false and the finally block deletes the
            // raw block. A null block leaves m_pRedline null.
            CRedline* pNewRedline = (CRedline*)Module1.@new(360ul);
            bool constructed = false;
            CRedline* pRedline;
            try
            {
                if (pNewRedline != null)
                {
                    pRedline = Module1.MergeRedlines(pNewRedline, fromCRedline);
                }
                else
                {
                    pRedline = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(pNewRedline);
                }
            }
            m_pRedline = pRedline;
        }

        /// <summary>
        /// Uses the same allocate-and-build steps as the other constructor, but CloneRedline builds
        /// the redline from the new block alone.
        /// </summary>
        internal unsafe Redline(RedliningZkit* pRedliningZkit)
        {
            m_pRedliningZkit = pRedliningZkit;
            m_redlineSymbolID = RedlineZkitID.REDLINE_ZKIT_INVALID_ID;
            m_segment2Added = false;
            m_text2Set = false;
            CRedline* pNewRedline = (CRedline*)Module1.@new(360ul);
            bool constructed = false;
            CRedline* pRedline;
            try
            {
                if (pNewRedline != null)
                {
                    pRedline = Module1.CloneRedline(pNewRedline);
                }
                else
                {
                    pRedline = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(pNewRedline);
                }
            }
            m_pRedline = pRedline;
        }

        private unsafe void ReleaseNativeObjects()
        {
            RedliningZkit* pRedliningZkit = m_pRedliningZkit;
            if (pRedliningZkit != null)
            {
                RedlineZkitID redlineSymbolID = m_redlineSymbolID;
                // A symbol is passed to IsRedlineVisible only while a kit is still held and the ID
                // is valid. The ID is then reset so it is not used again.
                if (redlineSymbolID != RedlineZkitID.REDLINE_ZKIT_INVALID_ID)
                {
                    Module1.IsRedlineVisible(pRedliningZkit, redlineSymbolID);
                    m_redlineSymbolID = RedlineZkitID.REDLINE_ZKIT_INVALID_ID;
                }
            }
            // The kit pointer is nulled even when no symbol existed. It is not deleted, because
            // RedlineLibrary owns the kit.
            m_pRedliningZkit = null;
            CRedline* pRedline = m_pRedline;
            if (pRedline != null)
            {
                CRedline* ptr = pRedline;
                // ClearRedline runs on the redline before its block is deleted.
                Module1.ClearRedline(ptr);
                Module1.delete(ptr);
                m_pRedline = null;
            }
        }

        private void Finish()
        {
            ReleaseNativeObjects();
        }

        /// <summary>
        /// Returns REDLINE_ZKIT_INVALID_ID when there is no kit, as for a redline created before
        /// RedlineLibrary.Initialize. Otherwise an existing symbol ID is first passed to
        /// IsRedlineVisible. AddRedline then adds the current CRedline, and its returned ID
        /// replaces the stored one.
        /// </summary>
        internal unsafe RedlineZkitID CreateRedlineSymbol()
        {
            RedliningZkit* pRedliningZkit = m_pRedliningZkit;
            if (pRedliningZkit == null)
            {
                return RedlineZkitID.REDLINE_ZKIT_INVALID_ID;
            }
            RedlineZkitID result;
            RedlineZkitID redlineSymbolID = m_redlineSymbolID;
            if (redlineSymbolID != RedlineZkitID.REDLINE_ZKIT_INVALID_ID)
            {
                Module1.IsRedlineVisible(pRedliningZkit, redlineSymbolID);
            }
            result = (m_redlineSymbolID = Module1.AddRedline(m_pRedliningZkit, m_pRedline));
            return result;
        }

        internal RedlineZkitID GetRedlineSymbolID()
        {
            return m_redlineSymbolID;
        }

        /// <summary>
        /// Adds 2D segments drawn in a screen-aligned plane through planeOrigin.
        /// </summary>
        public unsafe void AddSegments25(PositionVector planeOrigin, System.Collections.Generic.IEnumerable<Tekla.Common.Geometry.Segment2> segments)
        {
            // Each call sets the 2.5D projection again with this call's planeOrigin. It passes
            // zeros and default points for the remaining arguments.
            Module1.SetRedlineProjection(m_pRedline, red_projection_e.RED_PROJECTION_25D, 0.0, 0.0, ToNative(planeOrigin), default(red_point3d_t), default(red_point3d_t));
            foreach (var segment in segments)
            {
                // Each segment becomes one 2D line running from NegativeEnd to PositiveEnd.
                Module1.AddRedlineLine2D(m_pRedline, new red_line2d_t { start = ToNative(segment.NegativeEnd), end = ToNative(segment.PositiveEnd) });
            }
            // The flag is set even when segments is empty, so SetRedlineState still runs its
            // segment step for this redline.
            m_segment2Added = true;
        }

        public unsafe void AddSegment3(Tekla.Common.Geometry.Segment3 segment)
        {
            // No flag is set here, so 3D lines trigger no extra step in SetRedlineState.
            Module1.AddRedlineLine3D(m_pRedline, new red_line3d_t { start = ToNative(segment.NegativeEnd), end = ToNative(segment.PositiveEnd) });
        }

        /// <summary>
        /// Sets the text shown at planeOrigin; alignmentFactor places it relative to that point.
        /// </summary>
        public unsafe void SetText25(PositionVector planeOrigin, Tekla.Common.Geometry.Vector2 alignmentFactor, string text)
        {
            // A null text is sent as an empty string. The fixed statement pins the characters for
            // the duration of the native call.
            fixed (char* pText = text ?? string.Empty)
                Module1.SetRedlineText(m_pRedline, ToNative(planeOrigin), pText, ToNative(alignmentFactor));
            // From now on, Text2Set makes SetRedlineState run its text step for this redline.
            m_text2Set = true;
        }

        /// <summary>
        /// Marks a target point: a 3D line of no length at the position.
        /// </summary>
        public unsafe void SetTargetPoint(PositionVector position)
        {
            Module1.AddRedlineLine3D(m_pRedline, new red_line3d_t { start = ToNative(position), end = ToNative(position) });
        }

        private static red_point3d_t ToNative(Tekla.Common.Geometry.Vector3 point)
        {
            // Copies X, Y and Z one field at a time into the native point.
            return new red_point3d_t { x = point.X, y = point.Y, z = point.Z };
        }

        private static red_point2d_t ToNative(Tekla.Common.Geometry.Vector2 point)
        {
            return new red_point2d_t { x = point.X, y = point.Y };
        }

        /// <summary>
        /// These flags start false; AddSegments25 and SetText25 set them. They decide whether
        /// SetRedlineState applies its extra segment and text steps.
        /// </summary>
        public bool Segment2Added()
        {
            return m_segment2Added;
        }

        public bool Text2Set()
        {
            return m_text2Set;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches free the native objects, because Finish only calls
            // ReleaseNativeObjects.
            if (disposing)
            {
                Finish();
                return;
            }
            ReleaseNativeObjects();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
