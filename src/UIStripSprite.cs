/*
 * Draws a trail ribbon behind a moving transform as an NGUI sprite. Update records world positions
 * as nodes whenever the transform moves far enough. It gives each interior node a smoothed Hermite
 * segment back to its predecessor and drops nodes older than StripLife. OnFill then turns the
 * sampled segments into a strip of quads. The strip is StripWidth wide, its texture coordinates
 * run along its length, and its alpha can fade with node age.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Sprite (Strip)")]
public class UIStripSprite : UISprite
{
	/// <summary>
	/// One recorded trail point. LerpPos holds the sampled curve that ends at this node, and it is
	/// empty only for a node that was added when the list had no nodes.
	/// </summary>
	private class Node
	{
		public Vector3 Pos;
		public Vector3 Tangent;
		public float CurLife;
		public Vector3[] LerpPos;
		
		public Node(Vector3 pos)
		{
			Pos = pos;
			CurLife = 0;
			LerpPos = null;
			Tangent = new Vector3(0,0,0);
		}
	}

    /// <summary>
    /// Dynamic stretches the texture over the whole current trail and expires old nodes. Static
    /// maps a fixed length of LenghtStaticUV world units to the texture and never expires nodes.
    /// </summary>
    public enum StripUV
    {
        Static,
        Dynamic,
    }
	[HideInInspector] [SerializeField] StripUV m_strip_uv;

    public StripUV stripUV
    {
		get
        {
			 return m_strip_uv; 
		} 
		set
        {
			// This flags a mesh rebuild only when the mode actually changes.
			if (m_strip_uv != value)
            {
				m_strip_uv = value;
                mChanged = true;
            }
        }
    }
	
    float m_len_static_uv = 100;
    public float LenghtStaticUV
    {
        get
        {
            return m_len_static_uv;
        }
        set
        {
            if (m_len_static_uv != value)
            {
                m_len_static_uv = value;
                mChanged = true;
            }
        }
    }
		
	List<Node> m_nodes = new List<Node>();
	public float StripLife = 2;
	public float StripWidth = 4;
	public float StripSensitivity = 0.1f;
	public void Reset()
	{
		m_nodes.Clear();
	}

    float m_fadeout_time;
	/// <summary>
	/// Fills ret with evenly spaced samples of a cubic Hermite curve from p0 to p1 with tangents
	/// dp0 and dp1. t runs from 0 to 1 in steps of 1/(Length-1), so the first and last samples are
	/// p0 and p1. For example, with 3 samples the middle point is 0.5·p0 + 0.5·p1 + 0.125·dp0 −
	/// 0.125·dp1.
	/// </summary>
	public static void SplineHermite(Vector3[] ret, Vector3 dp0, Vector3 dp1, Vector3 p0, Vector3 p1)
	{
        float step = 1 / (float)(ret.Length - 1);
		float t = 0;
		for (uint i = 0; i < ret.Length; i++)
		{
			float tt = Mathf.Pow(t, 2);
			float ttt = Mathf.Pow(t, 3);
			
			ret[i] =  (2*ttt - 3*tt + 1) * p0  +  ( -2 * ttt + 3 * tt)* p1   +   (ttt - 2*tt + t )*dp0  +  (ttt-tt)*dp1 ;
			
			t = t + step;
		}
	}
	
	void Start()
	{
		string name=this.gameObject.name;
	}
	
	
	void Update()
	{	
		int finishAndIdx = 0;

		// if transform changed, capture transform to Node
		mChanged = true;
		foreach (Node node in m_nodes)
		{
			node.CurLife += Time.deltaTime;
			// Every node ages by the same amount and nodes are appended in time order, so the
			// expired nodes always form a prefix of the list.
			if (node.CurLife >= StripLife && m_strip_uv != StripUV.Static)
			{
				finishAndIdx += 1;		
			}
		}

		if (finishAndIdx>0)
		{
			m_nodes.RemoveRange(0, finishAndIdx);
		}
        if (transform.hasChanged)
        {
            mChanged = true;
            // A new point is recorded only after the transform moves at least StripSensitivity
            // from the last recorded point.
            if (m_nodes.Count > 0
                && Vector3.Distance(m_nodes[m_nodes.Count - 1].Pos, transform.position) < StripSensitivity)
            {
                // dont change
                return;
            }

            m_nodes.Add(new Node(transform.position));

            Node A = m_nodes[m_nodes.Count - 1];
            if (m_nodes.Count >= 2)
            {
                Node B = m_nodes[m_nodes.Count - 2];
                if (m_nodes.Count >= 3)
                {
                    Node C = m_nodes[m_nodes.Count - 3];
                    Vector3 v1 = A.Pos - B.Pos;
                    Vector3 v2 = B.Pos - C.Pos;
                    // The interior node's tangent is the sum of its incoming and outgoing
                    // segments.
                    B.Tangent = v2 + v1;

                    float degree = Mathf.Acos(Vector3.Dot(B.Tangent.normalized, C.Tangent.normalized));

                    // The sample count grows with the turn angle between the two tangents: a 90°
                    // turn (about 1.571 rad) gives 25 samples, and a straight line gives the
                    // minimum of 2.
                    var len = Mathf.Max((int)(degree * 16), 2);
                    B.LerpPos = new Vector3[len];
                    // Half tangents are used for the segment from C to B. When the next node
                    // arrives, the newest node is rebuilt the same way.
                    SplineHermite(B.LerpPos, C.Tangent * 0.5f, B.Tangent * 0.5f, C.Pos, B.Pos);
                }
                else
                {
                    // this is the only special case
                    Vector3 v1 = A.Pos - B.Pos;
                    A.Tangent = B.Tangent = v1;
                }

                // Until a later node arrives, the newest segment is a straight two-point line from
                // B to A.
                A.LerpPos = new Vector3[2];
                A.LerpPos[0] = B.Pos;
                A.LerpPos[1] = A.Pos;
            }
        }

		// update the mesh
		base.Update();
	}
	
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
        // At least two nodes are needed to give the first direction. Node 0 is only a starting
        // point, so the loops read LerpPos only from index 1 onward.
        if (m_nodes.Count < 2) return;

        Vector2 uvmin = new Vector2(mOuterUV.xMin, mOuterUV.yMin);
        Vector2 uvmax = new Vector2(mOuterUV.xMax, mOuterUV.yMax);

		Vector3 last_pos = m_nodes[0].Pos;
        Vector3 last_dir = (m_nodes[1].Pos - m_nodes[0].Pos).normalized;
        // The offset is perpendicular to the direction within the XY plane. It is scaled by world
        // scale and StripWidth so the width follows the object's scale.
        Vector3 last_off = Vector3.Cross(Vector3.forward, last_dir).normalized;
        last_off.Scale(transform.lossyScale * StripWidth);

        float total_len = 0;
        for (int i = 1; i < m_nodes.Count; ++i)
        {
            Node n1 = m_nodes[i];
            for (int j = 0; j < n1.LerpPos.Length -1; j++)
            {
                total_len += Vector3.Distance(n1.LerpPos[j + 1], n1.LerpPos[j]);
			}
		}
        // The length is kept at 0.1 or more so the Dynamic UV division never divides by zero.
        total_len = Mathf.Max(0.1f, total_len);
        
        float cur_offset = 0;
        for (int i = 1; i < m_nodes.Count; ++i)
		{
            Node n1 = m_nodes[i];
            float a = 1;
            if( m_fadeout_time!=0)
                a = Mathf.Max(0, (StripLife - n1.CurLife)/m_fadeout_time);

            for (int j = 1; j < n1.LerpPos.Length; j++)
            {
                Vector3 pos = n1.LerpPos[j];

				float delta_len = Vector3.Distance(last_pos, pos);
                Vector3 cur_dir = (pos - last_pos).normalized;            
                // The side offset uses the average of the previous and current directions, so
                // neighbouring quads meet on a shared edge at bends.
                Vector3 cur_off = Vector3.Cross(Vector3.forward, (last_dir + cur_dir).normalized).normalized;
                cur_off.Scale(transform.lossyScale * StripWidth);

                // The corners are computed in world space and converted to local space, because
                // NGUI expects vertices relative to this transform.
                verts.Add(this.transform.InverseTransformPoint( last_pos - last_off));
                verts.Add(this.transform.InverseTransformPoint( pos - cur_off));
                verts.Add(this.transform.InverseTransformPoint( pos + cur_off));
                verts.Add(this.transform.InverseTransformPoint( last_pos + last_off));
			
				#region UV			
                if (m_strip_uv == StripUV.Dynamic)
                {
                    // Dynamic UVs spread the texture over the trail's total length: with length
                    // 50, a sample running from 10 to 15 covers 0.2 to 0.3 of the V range.
                    float v1 = uvmin.y + ((cur_offset / total_len) * (uvmax.y - uvmin.y));
					float v2 = uvmin.y + ((cur_offset+delta_len) / total_len) * (uvmax.y-uvmin.y);
                    uvs.Add(new Vector2(uvmin.x, v1));
                    uvs.Add(new Vector2(uvmin.x, v2));
                    uvs.Add(new Vector2(uvmax.x, v2));
                    uvs.Add(new Vector2(uvmax.x, v1));
                }
                else
                {
				    // Static UVs clamp at 1, so beyond LenghtStaticUV units (for example, an
				    // offset of 150 against 100) the last texture row repeats.
				    float v1 = uvmin.y + (Mathf.Min(1, cur_offset  / m_len_static_uv ) * (uvmax.y-uvmin.y));
                    float v2 = uvmin.y + (Mathf.Min(1, (cur_offset + delta_len) / m_len_static_uv) * (uvmax.y - uvmin.y));
				    uvs.Add(new Vector2(uvmin.x, v1));
				    uvs.Add(new Vector2(uvmin.x, v2));
				    uvs.Add(new Vector2(uvmax.x, v2));
				    uvs.Add(new Vector2(uvmax.x, v1));
			    }
			#endregion
			
                Color gc = color;
			    gc.a *= mPanel.alpha;
                gc.a *= a;
                // The colour is multiplied by the panel's alpha and the fade factor, then
                // premultiplied when the atlas uses premultiplied alpha.
                Color32 col = atlas.premultipliedAlpha ? NGUITools.ApplyPMA(gc) : gc;
                cols.Add(col);
                cols.Add(col);
                cols.Add(col);
                cols.Add(col);

			    // The current end becomes the start of the next quad, which keeps the strip
			    // continuous.
			    last_pos = pos;
			    last_dir = cur_dir;
			    last_off = cur_off;
                cur_offset += delta_len;
		    }
		}
	}
}
