/*
 * Describes where one handrail segment goes. The pillar constructor raises both pillar positions
 * by twice their fDelta and lowers mainpillar and connercenter pillars by diff. SetLink then turns
 * the two endpoints into a midpoint, an unnormalized span vector, a rotation from +X and, for
 * sloped spans, an upward-facing LinkUp. The link constructor instead joins two existing links. It
 * takes its rotation from their transforms and its position from the last link's next pillar, at
 * the last link's height. Anything it does not set keeps its initializer, such as LinkScale at
 * Vector3.one.
 */
using System.Collections.Generic;
using MinoLix.Core.IO;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    public class SatirHandrailLinkInfo
    {
        public Vector3 LinkPos { get; set; }
        public Vector3 LinkRotate { get; set; }
        public Quaternion LinkRotateQua { get; set; }
        public Vector3 LinkScale { get; set; } = Vector3.one;
        public Vector3 LinkUp = Vector3.up;
        public HandrailPillar PillarLast;
        public HandrailPillar PillarNext;
        public SatirHandrailLink LinkLast;
        public SatirHandrailLink LinkNext;
        public bool PasteWallOrDiscard;
        public enum LinkType
        {
            normal,
            linknextstair,
        }
        public LinkType NowLinkType = LinkType.normal;
        public SatirHandrailLinkInfo(HandrailPillar pillarlast, HandrailPillar pillarnext,float diff)
        {
            PillarLast = pillarlast;
            PillarNext = pillarnext;
            HandrailPillarInfo lastInfo = pillarlast.m_Info;
            HandrailPillarInfo nextInfo = pillarnext.m_Info;
            
            // Example: a HandrailPos.y of 1.0 and an fDelta of 0.05 give y 1.1; a mainpillar with
            // diff 0.1 then drops back to 1.0.
            var lastPos = lastInfo.HandrailPos + new Vector3 ( 0, lastInfo.fDelta * 2, 0 );
            var nextPos = nextInfo.HandrailPos + new Vector3 ( 0, nextInfo.fDelta * 2, 0 );
            HandrailPillarInfo.PillarType lastType = lastInfo.NowPillarType;
            bool lastCenter = ( lastType == HandrailPillarInfo.PillarType.mainpillar || lastType == HandrailPillarInfo.PillarType.connercenter );
            HandrailPillarInfo.PillarType nextType = nextInfo.NowPillarType;
            bool nextCenter = ( nextType == HandrailPillarInfo.PillarType.mainpillar || nextType == HandrailPillarInfo.PillarType.connercenter );
            if ( lastCenter )
                lastPos -= new Vector3 ( 0, diff, 0 );
            if ( nextCenter )
                nextPos -= new Vector3 ( 0, diff, 0 );
            SetLink(lastPos, nextPos);
        }
        void SetLink(Vector3 pos1, Vector3 pos2, float heightdelta = 0f)
        {
            // LinkScale holds the whole span, not a unit vector: pos1 (0,0,0) and pos2 (2,1,0)
            // give a scale of (2,1,0), a LinkPos of (1,0.5,0) and the normalized span in
            // LinkRotate.
            LinkScale = pos2 - pos1;
            LinkPos = (pos1 + pos2) / 2;
            LinkPos = new Vector3(LinkPos.x, LinkPos.y + heightdelta, LinkPos.z);
            LinkRotate = LinkScale.normalized;
            Vector3 linkRotateVec = pos2 - pos1;
            LinkRotateQua = Quaternion.FromToRotation(Vector3.right, linkRotateVec);
            // Level spans keep LinkUp as up. Sloped spans build a reference point from the
            // triangle pos1, pos2, pos2+up, shifted by the midpoint only when PolygonNormal
            // succeeds, and then feed a second triangle to PolygonNormal to get LinkUp.
            if (pos1.y != pos2.y)
            {
                Vector3 pillarCenter = Vector3.zero;
                List<Vector3> cp        = new List<Vector3>();
                cp.Add(pos1);
                cp.Add(pos2);
                cp.Add(pos2 + Vector3.up);
                if (CGMath.PolygonNormal(cp, ref pillarCenter))
                {
                    pillarCenter+= (pos1 + pos2) / 2;
                }
                List<Vector3> pillarPosition        = new List<Vector3>();
                pillarPosition.Add(pos1);
                pillarPosition.Add(pos2);
                pillarPosition.Add(pillarCenter);
                // If this call fails, LinkUp falls back to up; otherwise it is flipped so it never
                // points below the horizontal.
                if (!CGMath.PolygonNormal(pillarPosition , ref LinkUp))
                {
                    LinkUp = Vector3.up;
                    return ;
                }
                else
                {
                    if (Vector3.Dot(LinkUp, Vector3.up) < 0)
                    {
                        LinkUp = -LinkUp;
                    }
                }
            }
        }
        public SatirHandrailLinkInfo(SatirHandrailLink lastlink, SatirHandrailLink nextlink)
        {
            LinkLast = lastlink;
            LinkNext = nextlink;
            if (lastlink.GetTransform() != null && nextlink.GetTransform() != null)
            {
                // When the dot product is exactly zero neither branch runs and LinkRotateQua keeps
                // its default; when either transform is null only the two link references are set.
                float dot = Vector3.Dot(lastlink.GetTransform().right, nextlink.GetTransform().forward);
                if (dot < 0)
                {
                    LinkRotateQua = Quaternion.FromToRotation(-Vector3.right, nextlink.GetTransform().right);
                }
                else if(dot > 0)
                {
                    LinkRotateQua = Quaternion.FromToRotation(Vector3.right, lastlink.GetTransform().right);
                }
                var pillarPos1 = lastlink.Info().PillarNext.m_Info.HandrailPos;
                LinkPos = new Vector3 (pillarPos1.x, lastlink.Info ().LinkPos.y, pillarPos1.z);
            }
        }
    }
}
