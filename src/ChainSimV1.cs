/*
 * 2D Verlet rope: each point keeps its current and previous position, and the difference between
 * them serves as its velocity. The constructor hangs the chain straight down from a fixed point at
 * the origin to a fixed last point. UpdateSim pins both ends, optionally moves the free points,
 * and then relaxes every line toward its rest length stiffness times. CompactLinks changes the
 * rest lengths to shorten the chain from the origin end.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChainSimV1 {
	//-----------------------------------------
	// INTERNAL OBJECTS
	//-----------------------------------------
	[System.Serializable]
	private class LinkPoint {
		/// <summary>
		/// ox and oy are the previous position used for the Verlet velocity.
		/// </summary>
		public float x, y, ox, oy, radius;
		/// <summary>
		/// Fixed points are skipped by MovePoint and never moved by ConstrainLine.
		/// </summary>
		public bool isFixed;

		public LinkPoint (float _x, float _y, float _radius, bool _isFixed) {
			x = _x;
			y = _y;
			ox = _x;
			oy = _y;
			radius = _radius;
			isFixed = _isFixed;
		}

		/// <summary>
		/// Position (0.1, 0.1) with the previous position at the origin, so the next move gives a
		/// small velocity scaled by fric.
		/// </summary>
		public void Reset () {
			x = 0.1f;
			y = 0.1f;
			ox = 0;
			oy = 0;
		}
	}

	[System.Serializable]
	private class LinkLine {
		public LinkPoint p1;
		public LinkPoint p2;
		/// <summary>
		/// Rest length the constraint pulls toward.
		/// </summary>
		public float lenght;

		public LinkLine (LinkPoint _p1, LinkPoint _p2, float _length) {
			p1 = _p1;
			p2 = _p2;
			lenght = _length;
		}
	}

	//-----------------------------------------
	// FIELDS
	//-----------------------------------------
	private ChainSimDataV1 simData;

	[SerializeField]
	private List<LinkPoint> points;
	[SerializeField]
	private List<LinkLine> lines;

	//-----------------------------------------
	// PUBLIC METHODS
	//-----------------------------------------

	public ChainSimV1 (int _linksAmount, ChainSimDataV1 _simData) {
		//data
		points = new List<LinkPoint>();
		lines = new List<LinkLine>();
		//fill with point
		simData = _simData;

		LinkPoint firstPoint = new LinkPoint(0, 0, simData.ballRad, true);
		points.Add(firstPoint);

		// For a count n of 2 or more this adds n − 2 free points and one fixed point, giving n
		// points and n − 1 lines; for example, 5 gives 5 points and 4 lines.
		for (int i = 0; i < _linksAmount -2; i++ ){
			AddChainLink(false);
		}

		// The last line starts at twice lineRadius until CompactLinks sets every line.
		AddChainLink(true, simData.lineRadius * 2);
	}

	public Vector2 GetPointPosition (int _index) {
		return new Vector2( points[_index].x, points[_index].y );
	}

	// Add new Links
	private void AddChainLink (bool _isFixed) {
		AddChainLink(_isFixed, simData.lineRadius);
	}

	private void AddChainLink (bool _isFixed, float _lineRadius) {
		LinkPoint lp = points[points.Count-1];
		// Each new point is placed 2 × ballRad below the previous one.
		points.Add(new LinkPoint(lp.x, lp.y - simData.ballRad * 2, simData.ballRad, _isFixed));
		lines.Add(new LinkLine(points[points.Count - 2], points[points.Count - 1], _lineRadius));
	}

	// UPDATE
	public void UpdateSim (Vector2 _tPos, Vector2 _oPos, bool _updatePoints, float _dt) {
		LinkPoint first = points[0];
		LinkPoint last = points[points.Count - 1];

		// Both ends are fixed, so these pinned positions survive the constraint passes.
		first.x = _oPos.x;
		first.y = _oPos.y;
		last.x = _tPos.x;
		last.y = _tPos.y;

		if (points.Count > 0) {
			if (_updatePoints) {
				for (int i = 0; i < points.Count; i++ ){
					MovePoint(points[i], _dt);
				}
			}
			// More passes bring the lines closer to their rest lengths in the same frame.
			for (int i = 0; i < simData.stiffness; i++ ){
				for (int i2 = 0; i2 < lines.Count; i2++ ){
					ConstrainLine(lines[i2]);
				}
			}
		}
	}

	public void CompactLinks (int _amount) {
		for (int i = 0; i < lines.Count; i++ ){
			// The first _amount lines, counted from the origin, get zero length, which pulls those
			// points onto the root; amounts at or above the line count collapse every line.
			if (i < _amount) {
				lines[i].lenght = 0;
			}else {
				lines[i].lenght = simData.lineRadius;
			}
		}
	}

	public void Reset () {
		for (int i = 0; i < points.Count; i++ ){
			points[i].Reset();
		}
	}
	//-----------------------------------------
	// PRIVATE METHODS
	//-----------------------------------------
	private void MovePoint (LinkPoint p, float _dt) {
		if (p.isFixed) {
			return;
		}
		// Verlet step: with fric 0.9, a point that moved 1 unit last step moves 0.9 this step.
		float vx = (p.x - p.ox) * simData.fric;
    	float vy = (p.y - p.oy) * simData.fric;
    	 
    	p.ox = p.x;
    	p.oy = p.y;
    	 
    	p.x += vx;
    	p.y += vy;

    	// Gravity is added to y scaled by dt, so the sign of grav sets its direction.
    	p.y += simData.grav  * _dt;
	}

	private void ConstrainLine (LinkLine _line) {
		float dx = _line.p2.x - _line.p1.x;
  		float dy = _line.p2.y - _line.p1.y;
  		float dist = Mathf.Sqrt(dx * dx + dy * dy);
  		// Coincident points are skipped to avoid dividing by zero.
  		if (dist <= 0) {
  			return;
  		}
  		// Half of the relative error. Example: rest length 1, points 2 apart on x gives diff −0.25
  		// and dx −0.5, so each end moves 0.5 inward and the distance becomes 1.
  		float diff = (_line.lenght - dist) / dist * 0.5f;
  		dx *= diff;
  		dy *= diff;

  		// When one end is fixed, the free end takes the whole correction (dx × 2).
  		if (_line.p2.isFixed) {
  			if (!_line.p1.isFixed) {
  				_line.p1.x -= dx * 2;
	    		_line.p1.y -= dy * 2;
  			}
  		}else if (_line.p1.isFixed) {
  			if (!_line.p2.isFixed) {
  				_line.p2.x += dx * 2;
	    		_line.p2.y += dy * 2;
  			}
  		}else {
  			_line.p1.x -= dx;
    		_line.p1.y -= dy;
    		_line.p2.x += dx;
    		_line.p2.y += dy;
  		}
	}
}
