/*
 * Manages a native redlining kit bound to one world, window, scene and scene context, together
 * with the Redline objects drawn with it. Initialize must run once after the constructor to build
 * the kit. CreateRedline hands the kit pointer to each new Redline and tracks it in a set. The
 * SetRedlineStateMaterial methods configure how each RedlineState looks, and SetRedlineState adds
 * a redline's symbol on first use and then applies a state to it. Dispose disposes every tracked
 * redline before deleting the kit, since each Redline holds the raw kit pointer. DEBUG is defined
 * so that the Debug.WriteLine call in Initialize is compiled into every build.
 */
#define DEBUG
using System;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class RedlineLibrary : IDisposable
    {
        /// <summary>
        /// Every Redline created here and not yet deleted. It becomes null after Dispose(true).
        /// </summary>
        private HashSet<Redline> m_redlines;
        /// <summary>
        /// The owned kit, built in Initialize. It is null before that and after release, and while
        /// it is null each setter returns false.
        /// </summary>
        private unsafe RedliningZkit* m_redliningZkit;
        /// <summary>
        /// The invalid world ID marks the library as not initialized, and Initialize checks it.
        /// </summary>
        private dz_world_t m_worldID;
        /// <summary>
        /// SetRedlineState uses this window in its segment and text steps.
        /// </summary>
        private dz_window_t m_windowID;
        private dz_scene_t m_sceneID;
        private dz_scenecontext_t m_sceneContextID;

        /// <summary>
        /// Starts with all IDs invalid and no kit, so every setter returns false until Initialize
        /// builds a kit.
        /// </summary>
        internal unsafe RedlineLibrary()
        {
            m_worldID = dz_world_t.DZ_INVALID_WORLD_ID;
            m_windowID = dz_window_t.DZ_INVALID_ID;
            m_sceneID = dz_scene_t.DZ_INVALID_SCENE_ID;
            m_sceneContextID = dz_scenecontext_t.DZ_INVALID_CONTEXT_ID;
            m_redliningZkit = null;
            m_redlines = new HashSet<Redline>();
        }

        internal unsafe bool Initialize(dz_world_t worldID, dz_window_t windowID, dz_scene_t sceneID, dz_scenecontext_t sceneContextID)
        {
            // A second call is refused. It writes a debug line, breaks into the debugger and
            // returns false without changing anything.
            if (m_worldID != dz_world_t.DZ_INVALID_WORLD_ID)
            {
                Debug.WriteLine("RedlineLibrary::Initialize(), already initialized\n");
                Debugger.Break();
                return false;
            }
            // The IDs are stored before the kit is built, so even a call in which building the kit
            // throws blocks any later Initialize.
            m_worldID = worldID;
            m_windowID = windowID;
            m_sceneID = sceneID;
            m_sceneContextID = sceneContextID;
            // If CloneRedlining throws, the finally block deletes the raw block and the exception
            // leaves Initialize.
            RedliningZkit* pNewZkit = (RedliningZkit*)Module1.@new(816ul);
            bool constructed = false;
            RedliningZkit* ptr;
            try
            {
                if (pNewZkit != null)
                {
                    ptr = Module1.CloneRedlining(pNewZkit);
                }
                else
                {
                    ptr = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(pNewZkit);
                }
            }
            m_redliningZkit = ptr;
            Module1.IsRedliningInWorld(ptr, m_worldID);
            // The return value is what IsRedliningInScene reports for the stored scene and scene
            // context.
            return Module1.IsRedliningInScene(m_redliningZkit, m_sceneID, m_sceneContextID);
        }

        /// <summary>
        /// Calls DisposeRedlining, deletes the kit and resets all four IDs, so the world check in
        /// Initialize passes again. Tracked redlines keep the old kit pointer unless Finish
        /// disposed them first.
        /// </summary>
        private unsafe void ReleaseNativeObjects()
        {
            RedliningZkit* redliningZkit = m_redliningZkit;
            if (redliningZkit != null)
            {
                RedliningZkit* ptr = redliningZkit;
                Module1.DisposeRedlining(ptr);
                Module1.delete(ptr);
                m_redliningZkit = null;
            }
            m_worldID = dz_world_t.DZ_INVALID_WORLD_ID;
            m_windowID = dz_window_t.DZ_INVALID_ID;
            m_sceneID = dz_scene_t.DZ_INVALID_SCENE_ID;
            m_sceneContextID = dz_scenecontext_t.DZ_INVALID_CONTEXT_ID;
        }

        /// <summary>
        /// Order matters here. Each tracked redline is disposed while the kit it points to still
        /// exists, because Redline's release passes that kit to IsRedlineVisible. Only after that
        /// is the kit deleted.
        /// </summary>
        private void Finish()
        {
            HashSet<Redline> redlines = m_redlines;
            if (redlines != null)
            {
                foreach (Redline redline in redlines)
                {
                    // Null entries are skipped. A HashSet can hold one null, though CreateRedline
                    // never adds one.
                    if (redline != null)
                    {
                        redline.Dispose();
                    }
                }
                IDisposable disposable = m_redlines as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_redlines = null;
            }
            ReleaseNativeObjects();
        }

        /// <summary>
        /// Maps lineWidth and redlineState to native values and passes them with the colour to
        /// SetRedlineTextColor. Widths 1, 2, 4 and 8 map to the matching native widths, and any
        /// other value maps to width 1. Normal, Highlighted and Selected map to the matching
        /// styles, and anything else, Hidden included, maps to HIDDEN. For example, RedlineWidth4
        /// with Selected gives DZ_MATERIALLINEWIDTH_4 and REDLINE_ZKIT_VISUALSTYLE_SELECTED. The
        /// method returns false only when there is no kit.
        /// </summary>
        public unsafe bool SetRedlineStateMaterialSegment3(RedlineState redlineState, System.Drawing.Color lineColor, RedlineWidth lineWidth)
        {
            if (m_redliningZkit == null)
            {
                return false;
            }
            dz_color_t nativeColor = Module1.ToNativeColor(lineColor);
            dz_materiallinewidth_t materialLineWidth;
            if (lineWidth != RedlineWidth.RedlineWidth1)
            {
                if (lineWidth != RedlineWidth.RedlineWidth2)
                {
                    if (lineWidth != RedlineWidth.RedlineWidth4)
                    {
                        materialLineWidth = ((lineWidth == RedlineWidth.RedlineWidth8) ? dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_8 : dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_1);
                    }
                    else
                    {
                        materialLineWidth = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_4;
                    }
                }
                else
                {
                    materialLineWidth = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_2;
                }
            }
            else
            {
                materialLineWidth = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_1;
            }
            RedliningZkit.VisualStyle_e visualStyle;
            if (redlineState != RedlineState.Hidden)
            {
                if (redlineState != RedlineState.Normal)
                {
                    if (redlineState != RedlineState.Highlighted)
                    {
                        visualStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                    }
                    else
                    {
                        visualStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                    }
                }
                else
                {
                    visualStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                }
            }
            else
            {
                visualStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
            }
            Module1.SetRedlineTextColor(m_redliningZkit, visualStyle, nativeColor, materialLineWidth);
            return true;
        }

        /// <summary>
        /// Uses the same width and state mapping as SetRedlineStateMaterialSegment3, computed
        /// twice. The first result goes to SetRedlineLineWidth and the second, identical result
        /// goes to SetRedlineColor, each with the same colour. The method returns false only when
        /// there is no kit.
        /// </summary>
        public unsafe bool SetRedlineStateMaterialSegment2(RedlineState redlineState, System.Drawing.Color lineColor, RedlineWidth lineWidth)
        {
            if (m_redliningZkit == null)
            {
                return false;
            }
            dz_color_t nativeColor = Module1.ToNativeColor(lineColor);
            dz_materiallinewidth_t materialLineWidth;
            if (lineWidth != RedlineWidth.RedlineWidth1)
            {
                if (lineWidth != RedlineWidth.RedlineWidth2)
                {
                    if (lineWidth != RedlineWidth.RedlineWidth4)
                    {
                        materialLineWidth = ((lineWidth == RedlineWidth.RedlineWidth8) ? dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_8 : dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_1);
                    }
                    else
                    {
                        materialLineWidth = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_4;
                    }
                }
                else
                {
                    materialLineWidth = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_2;
                }
            }
            else
            {
                materialLineWidth = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_1;
            }
            RedliningZkit.VisualStyle_e mappedStyle;
            if (redlineState != RedlineState.Hidden)
            {
                if (redlineState != RedlineState.Normal)
                {
                    if (redlineState != RedlineState.Highlighted)
                    {
                        mappedStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                    }
                    else
                    {
                        mappedStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                    }
                }
                else
                {
                    mappedStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                }
            }
            else
            {
                mappedStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
            }
            RedliningZkit.VisualStyle_e visualStyle = mappedStyle;
            Module1.SetRedlineLineWidth(m_redliningZkit, visualStyle, nativeColor, materialLineWidth);
            // The colour is converted again for SetRedlineColor. It and the width and style below
            // equal the values passed to SetRedlineLineWidth.
            dz_color_t nativeColor2 = Module1.ToNativeColor(lineColor);
            dz_materiallinewidth_t materialLineWidth2;
            if (lineWidth != RedlineWidth.RedlineWidth1)
            {
                if (lineWidth != RedlineWidth.RedlineWidth2)
                {
                    if (lineWidth != RedlineWidth.RedlineWidth4)
                    {
                        materialLineWidth2 = ((lineWidth == RedlineWidth.RedlineWidth8) ? dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_8 : dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_1);
                    }
                    else
                    {
                        materialLineWidth2 = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_4;
                    }
                }
                else
                {
                    materialLineWidth2 = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_2;
                }
            }
            else
            {
                materialLineWidth2 = dz_materiallinewidth_t.DZ_MATERIALLINEWIDTH_1;
            }
            RedliningZkit.VisualStyle_e mappedStyle2;
            if (redlineState != RedlineState.Hidden)
            {
                if (redlineState != RedlineState.Normal)
                {
                    if (redlineState != RedlineState.Highlighted)
                    {
                        mappedStyle2 = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                    }
                    else
                    {
                        mappedStyle2 = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                    }
                }
                else
                {
                    mappedStyle2 = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                }
            }
            else
            {
                mappedStyle2 = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
            }
            RedliningZkit.VisualStyle_e visualStyle2 = mappedStyle2;
            Module1.SetRedlineColor(m_redliningZkit, visualStyle2, nativeColor2, materialLineWidth2);
            return true;
        }

        /// <summary>
        /// Sets the text colours, font size and font of texts in the state. Returns false only
        /// when there is no kit.
        /// </summary>
        public unsafe bool SetRedlineStateMaterialText(RedlineState redlineState, System.Drawing.Color textColor, System.Drawing.Color backgroundColor, int fontPixelSize, string fontName)
        {
            if (m_redliningZkit == null)
            {
                return false;
            }
            // StringToHGlobalAnsi copies the font name into unmanaged ANSI memory for the sbyte*
            // parameter, and for a null name it returns IntPtr.Zero. The finally block frees that
            // memory even if the native call throws.
            IntPtr pFontName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fontName);
            try
            {
                // fontPixelSize is cast to uint without a check, so -1 arrives as 4294967295. The
                // state goes through ToNative below.
                Module1.SetRedlineStyle(m_redliningZkit, ToNative(redlineState), Module1.ToNativeColor(textColor), Module1.ToNativeColor(backgroundColor), (uint)fontPixelSize, (sbyte*)pFontName);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pFontName);
            }
            return true;
        }

        /// <summary>
        /// Sets the bitmap that marks a redline's target point in the state; its pixels go over
        /// as 32-bit ARGB rows. Returns false only when there is no kit.
        /// </summary>
        public unsafe bool SetRedlineStatePlacementBitmap(RedlineState redlineState, System.Drawing.Bitmap bitmap)
        {
            if (m_redliningZkit == null)
            {
                return false;
            }
            // LockBits with Format32bppArgb returns the pixels in that format whatever the
            // bitmap's own format is, so the native side always receives 4 bytes per pixel.
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                ZKit.SetRedlinePlacementBitmap(m_redliningZkit, ToNative(redlineState), bitmap.Width, bitmap.Height, (int*)data.Scan0);
            }
            finally
            {
                // Unlocking in the finally block leaves the bitmap usable even if the native call
                // throws.
                bitmap.UnlockBits(data);
            }
            return true;
        }

        /// <summary>
        /// The same state mapping as the setters above: an unknown state is HIDDEN.
        /// </summary>
        private static RedliningZkit.VisualStyle_e ToNative(RedlineState redlineState)
        {
            switch (redlineState)
            {
                case RedlineState.Normal:
                    return RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                case RedlineState.Highlighted:
                    return RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                case RedlineState.Selected:
                    return RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED;
            }
            return RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
        }

        /// <summary>
        /// Passes the current kit pointer, which is null before Initialize. The redline is tracked
        /// so that Dispose and SetRedlineState can find it.
        /// </summary>
        public unsafe Redline CreateRedline()
        {
            Redline redline = new Redline(m_redliningZkit);
            m_redlines.Add(redline);
            return redline;
        }

        /// <summary>
        /// Removes the redline if it is tracked and disposes it in every case. A non-null redline
        /// that is not tracked here is therefore disposed too, and true is still returned.
        /// </summary>
        public bool DeleteRedline(Redline redline)
        {
            if (redline == null)
            {
                return false;
            }
            m_redlines.Remove(redline);
            redline.Dispose();
            return true;
        }

        /// <summary>
        /// Applies a state to one tracked redline. It returns false when there is no kit, for a
        /// null redline, or for a redline not created here or already deleted. It also returns
        /// false when RemoveRedlineFromWindow fails, and then the segment and text steps are
        /// skipped. Otherwise it returns true, even when a fallback step was taken.
        /// </summary>
        public unsafe bool SetRedlineState(Redline redline, RedlineState redlineState)
        {
            if (m_redliningZkit == null)
            {
                return false;
            }
            if (redline == null)
            {
                return false;
            }
            if (!m_redlines.Contains(redline))
            {
                return false;
            }
            // The symbol is added lazily on the first call. A redline created before Initialize
            // holds no kit, so CreateRedlineSymbol returns REDLINE_ZKIT_INVALID_ID and that ID is
            // passed on.
            RedlineZkitID redlineSymbolID = redline.GetRedlineSymbolID();
            if (redlineSymbolID == RedlineZkitID.REDLINE_ZKIT_INVALID_ID)
            {
                redlineSymbolID = redline.CreateRedlineSymbol();
            }
            RedliningZkit.VisualStyle_e stateStyle;
            if (redlineState != RedlineState.Hidden)
            {
                if (redlineState != RedlineState.Normal)
                {
                    if (redlineState != RedlineState.Highlighted)
                    {
                        stateStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                    }
                    else
                    {
                        stateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                    }
                }
                else
                {
                    stateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                }
            }
            else
            {
                stateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
            }
            RedliningZkit.VisualStyle_e visualStyle = stateStyle;
            // This call receives DZ_INVALID_ID as its window, not m_windowID.
            if (!Module1.RemoveRedlineFromWindow(m_redliningZkit, dz_window_t.DZ_INVALID_ID, redlineSymbolID, visualStyle))
            {
                return false;
            }
            // Only redlines that received 2D segments through AddSegments25 take this step. When
            // HideRedlineInWindow fails, ResetRedlineStyle is called with the same style.
            if (redline.Segment2Added())
            {
                RedliningZkit.VisualStyle_e segmentStateStyle;
                if (redlineState != RedlineState.Hidden)
                {
                    if (redlineState != RedlineState.Normal)
                    {
                        if (redlineState != RedlineState.Highlighted)
                        {
                            segmentStateStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                        }
                        else
                        {
                            segmentStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                        }
                    }
                    else
                    {
                        segmentStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                    }
                }
                else
                {
                    segmentStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
                }
                RedliningZkit.VisualStyle_e segmentStyle = segmentStateStyle;
                // The style recomputed here equals stateStyle, because the state does not change
                // within the call.
                if (!Module1.HideRedlineInWindow(m_redliningZkit, m_windowID, redlineSymbolID, segmentStyle))
                {
                    RedliningZkit.VisualStyle_e segmentFallbackStateStyle;
                    if (redlineState != RedlineState.Hidden)
                    {
                        if (redlineState != RedlineState.Normal)
                        {
                            if (redlineState != RedlineState.Highlighted)
                            {
                                segmentFallbackStateStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                            }
                            else
                            {
                                segmentFallbackStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                            }
                        }
                        else
                        {
                            segmentFallbackStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                        }
                    }
                    else
                    {
                        segmentFallbackStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
                    }
                    RedliningZkit.VisualStyle_e segmentFallbackStyle = segmentFallbackStateStyle;
                    Module1.ResetRedlineStyle(m_redliningZkit, redlineSymbolID, segmentFallbackStyle);
                }
            }
            // Only redlines whose text was set through SetText25 take this step. When
            // ShowRedlineInWindow fails, ApplyRedlineStyle is called with the same style. A
            // redline with both flags runs the segment step first.
            if (redline.Text2Set())
            {
                RedliningZkit.VisualStyle_e textStateStyle;
                if (redlineState != RedlineState.Hidden)
                {
                    if (redlineState != RedlineState.Normal)
                    {
                        if (redlineState != RedlineState.Highlighted)
                        {
                            textStateStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                        }
                        else
                        {
                            textStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                        }
                    }
                    else
                    {
                        textStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                    }
                }
                else
                {
                    textStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
                }
                RedliningZkit.VisualStyle_e textStyle = textStateStyle;
                if (!Module1.ShowRedlineInWindow(m_redliningZkit, m_windowID, redlineSymbolID, textStyle))
                {
                    RedliningZkit.VisualStyle_e textFallbackStateStyle;
                    if (redlineState != RedlineState.Hidden)
                    {
                        if (redlineState != RedlineState.Normal)
                        {
                            if (redlineState != RedlineState.Highlighted)
                            {
                                textFallbackStateStyle = ((redlineState == RedlineState.Selected) ? RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_SELECTED : RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN);
                            }
                            else
                            {
                                textFallbackStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED;
                            }
                        }
                        else
                        {
                            textFallbackStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_NORMAL;
                        }
                    }
                    else
                    {
                        textFallbackStateStyle = RedliningZkit.VisualStyle_e.REDLINE_ZKIT_VISUALSTYLE_HIDDEN;
                    }
                    RedliningZkit.VisualStyle_e textFallbackStyle = textFallbackStateStyle;
                    Module1.ApplyRedlineStyle(m_redliningZkit, redlineSymbolID, textFallbackStyle);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the live set, not a copy. Calling CreateRedline or DeleteRedline while
        /// enumerating it makes the HashSet enumerator throw InvalidOperationException. After
        /// Dispose(true) this returns null.
        /// </summary>
        public IEnumerable<Redline> GetRedlines()
        {
            return m_redlines;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // When disposing is true, the tracked redlines are disposed and then the kit. When it
            // is false, only the kit is freed, and the redlines and the set are left untouched.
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
