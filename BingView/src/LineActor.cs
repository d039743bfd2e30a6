/*
 * Draws a polyline on the 3D map as a scene actor, building its points on a background task and
 * splitting them into chunks that are drawn in a line colour and a progress colour around a
 * progress position. The constructors only store the input arrays and start initSegments. That
 * task converts each point to a LineActorPoint, accumulates distances, fills the bounding box and
 * chunk list, then registers the actor with the world engine as a location listener.
 * updateProgress, updatePoint and AddEvaluationSegment change chunk state on caller threads, and
 * Render reads it, all under one shared mutex. Dispose calls remove, which unregisters the
 * listeners, before it disposes the chunks.
 */
using System.Collections.Generic;
using System;

using WMScene = Microsoft.MapPoint.Rendering3D.Scene;
using WMUtility = Microsoft.MapPoint.Rendering3D.Utility;
using WMRender = Microsoft.MapPoint.Rendering3D;
using WMTypes = Microsoft.MapPoint.Rendering3D.Utility.Types;
using WMGraphics = Microsoft.MapPoint.Rendering3D.GraphicsProxy;
using Steps = Microsoft.MapPoint.Rendering3D.Steps;
using WMMath = System.Windows;

using WMAsync = System.Threading.Tasks;
using WMGeo2 = Microsoft.MapPoint.Geometry.Geometry2;
using WMVec = Microsoft.MapPoint.Geometry.VectorMath;
using WMWMDS = Microsoft.MapPoint.Rendering3D.WorldMemoryDataStore;
using WMUS = Microsoft.MapPoint.Utility;
using WMGE = Microsoft.MapPoint.Graphics3D;
using System.Drawing;
using WMBinding = Microsoft.MapPoint.Binding;
using WMCoordSys = Microsoft.MapPoint.CoordinateSystems;
using System.Threading.Tasks;
using System.Collections;

namespace GARVATRO.BingView {
  /// <summary>
  /// Registers with the world engine as one listener whose LocationList exposes the render points;
  /// remove also takes those points out one by one.
  /// </summary>
  public class LineActor: Steps.Actors.Actor, WMTypes.IMultipleLocationListener {
    /// <summary>
    /// Raised by updatePoint after an edit that is not elevation-only, unless StopUpdate is set.
    /// </summary>
    public event LineActorUpdate OnUpdate;
    Microsoft.MapPoint.Rendering3D.Host fhost;
    /// <summary>
    /// Chunks of the render points, 200 per chunk plus the first point of the next chunk, so
    /// neighbouring chunks meet without a gap.
    /// </summary>
    List<LineSegment> segments;
    /// <summary>
    /// Guards segments, the chunk lists inside each segment and evaluationSegments, which the
    /// background init task, progress updates, point edits, AddEvaluationSegment and Render all
    /// touch.
    /// </summary>
    System.Threading.Mutex segmentsMutex;
    /// <summary>
    /// linePoints holds every input point in input order, so a point's position equals its Index;
    /// _renderPoints holds only the points flagged for rendering, and updateProgress and
    /// updatePoint work with positions in that list.
    /// </summary>
    List<LineActorPoint> linePoints, _renderPoints;
    List<WMTypes.ILocationListener> listenerPoints;
    /// <summary>
    /// Highlight lines over index ranges of linePoints; any added before initialisation finishes
    /// are filled when the init task ends.
    /// </summary>
    List<EvaluationSegment> evaluationSegments;
    /// <summary>
    /// Extent of all points, widened point by point in initSegments; it keeps its constructed state
    /// until that task runs.
    /// </summary>
    WMGeo2.Box2 box;
    /// <summary>
    /// Set only by the constructors, so only the first Update after construction asks the world
    /// engine to refresh this listener.
    /// </summary>
    bool changed;
    bool showLinePoints, stopUpdate, useEditPoints;
    double progressValue;
    bool useTwoColor;
    Color lineColor, progressColor;
    /// <summary>
    /// Camera distance at or beyond which Render skips a chunk; a negative value, the default -1,
    /// turns the cutoff off.
    /// </summary>
    double maxSegmentVisibility;
    /// <summary>
    /// Constructor input kept until initSegments consumes it; the points array is null afterwards
    /// or after remove, and initSegments and AddEvaluationSegment test it for that.
    /// </summary>
    Microsoft.MapPoint.Geometry.VectorMath.Vector3D[] tmpInitPoints;
    bool[] tmpInitRenderPoints;
    double[] tmpInitDistances;
    /// <summary>
    /// Passed to each point; both constructors overwrite this default.
    /// </summary>
    double _elevationOffset = 1.5;
    /// <summary>
    /// Splits the chunks at ProgressValue: finds the first render point whose DistanceFromStart
    /// reaches it, interpolates a position between that point and the one before, and passes both
    /// to every chunk. Example: neighbours at 100 and 300 with progress 150 give t/dist = 50/200 =
    /// 0.25, a quarter of the way from the earlier point. Longitude, latitude and altitude are
    /// blended linearly and the result is read back as radians.
    /// </summary>
    private void updateProgress(){
      WMGeo.Point3D rp;
      WMRender.LatLonAlt? tmp;
      int i;
      LineActorPoint p1, p2;
      double dist;
      
      tmp = null;
      try{
        // The init task adds render points under the mutex, so they are only read under it.
        segmentsMutex.WaitOne();
        if(useTwoColor){
          for(i = 0; i < _renderPoints.Count; ++i){
            if((tmp == null)&&(_renderPoints[i].DistanceFromStart >= progressValue)){
              break;
            }
          }
          // Progress before the second point (i == 0) or beyond the last point (i == Count) has no
          // span to split: the whole line is drawn untravelled or travelled.
          if((i < _renderPoints.Count)&&(i > 0)){
            p2 = _renderPoints[i];
            p1 = _renderPoints[i - 1];
          
            dist = p2.DistanceFromStart - p1.DistanceFromStart;
            // Two points at the same distance leave the chunks unchanged, which also avoids a
            // division by zero.
            if(dist > 0){
              WMGeo.Vector3D vec;
              WMGeo.Point3D p;
              double t = progressValue - p1.DistanceFromStart;
      
              rp = new WMGeo.Point3D(p1.Position.Longitude, p1.Position.Latitude, p1.Position.Altitude);
              p = new WMGeo.Point3D(p2.Position.Longitude, p2.Position.Latitude, p2.Position.Altitude);
              vec = (p - rp) * (t/dist);
              rp = rp + vec;
            
              tmp = Microsoft.MapPoint.Rendering3D.LatLonAlt.CreateUsingRadians(rp.Y, rp.X, rp.Z);
              int _index = i;
              if(_index > -1){
                if(tmp != null){
                  foreach(LineSegment segment in segments){
                    // The index is a position in _renderPoints, not in linePoints.
                    segment.updateSegments(_index, tmp, useTwoColor);
                  }
                }
              }
            }
          }
          else{
            foreach(LineSegment segment in segments){
              segment.updateSegments(i == 0 ? -1 : i, null, useTwoColor);
            }
          }
        }
        else{
          // One colour: every segment is drawn in the line colour.
          foreach(LineSegment segment in segments){
            segment.updateSegments(-1, null, useTwoColor);
          }
        }
      }
      finally{
        segmentsMutex.ReleaseMutex();
      }
    }
    /// <summary>
    /// Calls Helper.removeDelegate for the device's lost and reset events with this line, then
    /// disposes the line when it implements IDisposable.
    /// </summary>
    private void deleteLineGraphicsObject(WMGraphics.LineGraphicsObject line){
      Microsoft.MapPoint.Graphics3D.Graphics3DDevice d;
      
      d = WMGE.GraphicsEngine3D.Instance.Device;
      Helper.removeDelegate(d, line, "Graphics3DDeviceLost");
      Helper.removeDelegate(d, line, "Graphics3DDeviceReset");  
      IDisposable dis = line as IDisposable;
      if(dis != null){
        dis.Dispose();  
      }
    }
    /// <summary>
    /// Builds a translucent, depth-tested line in the given colour, width 10 in
    /// PersistentScreenWidth mode.
    /// </summary>
    private WMGraphics.LineGraphicsObject createLineGraphicsObject(Color c){
      WMGraphics.LineGraphicsObject line;
      line = new WMGraphics.LineGraphicsObject();
      line.AlphaEnable = true;
      line.ZBufferEnable = true;  
      line.Color = c;
      line.Mode = WMGraphics.LineMode.PersistentScreenWidth;
      line.Width = 10;
      return line;
    }
    /// <summary>
    /// Runs on the task the constructor starts. It holds the mutex for the whole build, so Render,
    /// updateProgress and point edits on other threads wait until the line is complete.
    /// </summary>
    private void initSegments(){
      WMRender.LatLonAlt ll;
      int i, idx, zone;
      LineActorPoint p;
      LineSegment s;
      EvaluationSegment eva;
      WMGeo.Point2D p1, p2;
      double sum;
      // Copied to locals before the mutex is taken; the null test below reads the field, so a
      // remove that got the mutex first still stops the build.
      var pts = tmpInitPoints;
      var renderPts = tmpInitRenderPoints;
      var distances = tmpInitDistances;
      
      sum = 0.0;
      // -255 marks that no UTM zone has been chosen yet.
      zone = -255;
      try{
        segmentsMutex.WaitOne();
        // A line removed before this task started is not built.
        if(tmpInitPoints == null){
          return;
        }
        s = new LineSegment(lineColor, progressColor);
        s.SegmentIndex = 0;
        i = 0;
        while(i < pts.Length){
          ll = new WMRender.LatLonAlt(pts[i]);
          // Raises the altitude by the sea level at that point.
          ll.Altitude = ll.Altitude = ll.Altitude + ll.SeaLevel();
          // The first point seeds both corners of the box; later points only widen it.
          if(i == 0){
            box.MinCoordinate = ll.GetCoordinate2D();
            box.MaxCoordinate = ll.GetCoordinate2D();
          }
          // Without a render-flag array every point is a render point.
          p = new LineActorPoint(ll, i, this, useEditPoints, renderPts != null ? renderPts[i] : true);
          p.ElevationOffset = _elevationOffset;
          // Given distances are used as they are; otherwise distances are summed from straight
          // steps between consecutive points.
          if(distances != null){
            p.DistanceFromStart = distances[i];
          }
          else{
            if(i > 0){
              WMGeo.Vector2D vec;
              WMRender.LatLonAlt lastll, currentll;
              lastll = new WMRender.LatLonAlt(pts[i-1]);
              p1 = new WMGeo.Point2D(lastll.LongitudeDegrees, lastll.LatitudeDegrees);
              currentll = new WMRender.LatLonAlt(pts[i+0]);
              p2 = new WMGeo.Point2D(currentll.LongitudeDegrees, currentll.LatitudeDegrees);
              // Every step is projected into the UTM zone of the first point, so the sum stays in
              // one metric grid even where the line crosses a zone border.
              if(zone == -255){
                zone = WMGeo.CoordConvert.GetZoneFromGeo(p1);
              }
              Nullable<int> tmpZone = (int?)zone;
              p1 = WMGeo.CoordConvert.GeoToUTM(p1, tmpZone);
              tmpZone = (int?)zone;
              p2 = WMGeo.CoordConvert.GeoToUTM(p2, tmpZone);
              vec = p2 - p1;
              sum += vec.getNorm();
            }
            p.DistanceFromStart = sum;
          }
          linePoints.Add(p);
          if(p.RenderPoint){
            listenerPoints.Add(p);
            // Chunk number from the render-point count before this point is added: render points 0
            // to 199 give 0, point 200 gives 1.
            idx = _renderPoints.Count/200;
            _renderPoints.Add(p);
            // On a new chunk number the point closes the old chunk and also opens the new one:
            // point 200 is the last of chunk 0 and the first of chunk 1.
            if(s.SegmentIndex != idx){
              s.Points.Add(p);
              segments.Add(s);
              s = new LineSegment(lineColor,  progressColor);
              s.SegmentIndex = idx;
            }
            s.Points.Add(p);
          }
          
          if(ll.GetCoordinate2D().X < box.MinCoordinate.X){
            box.MinCoordinate = new WMCoordSys.Coordinate2D(ll.GetCoordinate2D().X, box.MinCoordinate.Y);
          }
          if(ll.GetCoordinate2D().X > box.MaxCoordinate.X){
            box.MaxCoordinate = new WMCoordSys.Coordinate2D(ll.GetCoordinate2D().X, box.MaxCoordinate.Y);
          }
          if(ll.GetCoordinate2D().Y < box.MinCoordinate.Y){
            box.MinCoordinate = new WMCoordSys.Coordinate2D(box.MinCoordinate.X, ll.GetCoordinate2D().Y);
          }
          if(ll.GetCoordinate2D().Y > box.MaxCoordinate.Y){
            box.MaxCoordinate = new WMCoordSys.Coordinate2D(box.MaxCoordinate.X, ll.GetCoordinate2D().Y);
          }          
          ++i;
        }
        // Stores the last, partly filled chunk; it is empty only when there are no render points
        // at all.
        if(s.Points.Count > 0){
          segments.Add(s);
        }
        // Registered only once all points are built.
        fhost.WorldEngine.AddLocationListener(this);
        foreach(LineSegment clineSegment in segments){
          clineSegment.updateSegments(-1, null, useTwoColor);  
        }
        // Takes the mutex again; a Mutex is owned by its thread, so this nested wait returns at
        // once and the inner release keeps the outer hold.
        updateProgress();
        // Clearing the input marks initialisation as done for AddEvaluationSegment and lets the
        // arrays go.
        tmpInitPoints = null;
        tmpInitRenderPoints = null;
        tmpInitDistances = null;
        // Fills highlight ranges added while the build was pending, clipping EndIndex to the last
        // point.
        foreach(EvaluationSegment evaluationSegment in evaluationSegments){
          eva = evaluationSegment;
          for(idx = eva.StartIndex; (idx < linePoints.Count)&&(idx <= eva.EndIndex); ++idx){
            eva.Points.Add(linePoints[idx]);  
          }
          eva.updateLine();
        }
      }
      finally{
        segmentsMutex.ReleaseMutex();  
      }
    }
    public double ElevationOffset{
      get{
        return _elevationOffset;
      }
    }
    /// <summary>
    /// Only stores the colour; chunks receive it when initSegments creates them, so a change after
    /// that does not reach them.
    /// </summary>
    public System.Drawing.Color LineColor{
      get{
        return lineColor;
      }
      set{
        lineColor = value;
      }
    }
    public System.Drawing.Color ProgressColor{
      get{
        return progressColor;
      }
      set{
        progressColor = value;
      }
    }
    public List<LineActorPoint> Points{
      get{
        return linePoints;
      }
    }
    public bool ShowLinePoints{
      get{
        return showLinePoints;
      }
      set{
        showLinePoints = value;
      }
    }
    public bool StopUpdate{
      get{
        return stopUpdate;
      }
      set{
        stopUpdate = value;
      }
    }
    /// <summary>
    /// A new value recomputes the split at once on the caller's thread, which blocks while the init
    /// task or Render holds the mutex.
    /// </summary>
    public double ProgressValue{
      get{
        return progressValue;
      }
      set{
        bool differs = progressValue != value;
        progressValue = value;
        if(differs){
          updateProgress();  
        }
      }
    }
    /// <summary>
    /// Switching recomputes the split; with one colour every chunk receives -1.
    /// </summary>
    public bool UseTwoColor{
      get{
        return useTwoColor;
      }
      set{
        if(useTwoColor != value){
          useTwoColor = value;
          updateProgress();  
        }
      }
    }
    string name;
    public string Name{
      get{
        return name;
      }
      set{
        name = value;
      }
    }
    /// <summary>
    /// Returns before the line is built: Points, BoundingArea and the chunks fill in once the
    /// background task has run. If a step before starting that task throws, the base actor is
    /// disposed before the exception propagates.
    /// </summary>
    public LineActor(Microsoft.MapPoint.Rendering3D.Host host, Microsoft.MapPoint.Geometry.VectorMath.Vector3D[] points, bool[] renderPoints, double[] distances, bool useEditPoints, double elevationOffset, System.Drawing.Color line, System.Drawing.Color progress, WMBinding.BindingsSource source): base(source){
      bool success = false;
      try{
        Name = @"Line";
        this.useEditPoints = useEditPoints;
        stopUpdate = false;
        showLinePoints = false;
        useTwoColor = true;
        changed = true;
        fhost = host;
        progressValue = 0;
        maxSegmentVisibility = -1;
        lineColor = line;
        progressColor = progress;
        segments = new List<LineSegment>();
        segmentsMutex = new System.Threading.Mutex();
        linePoints = new List<LineActorPoint>();
        _renderPoints = new List<LineActorPoint>();
        listenerPoints = new List<WMTypes.ILocationListener>();
        box = new Microsoft.MapPoint.Geometry.Geometry2.Box2(Microsoft.MapPoint.CoordinateSystems.Wgs84CoordinateReferenceSystem.Instance);
        tmpInitPoints = points;
        tmpInitRenderPoints = renderPoints;
        tmpInitDistances = distances;
        _elevationOffset = elevationOffset;
        evaluationSegments = new List<EvaluationSegment>();
        WMAsync.Task.Factory.StartNew(initSegments);
        success = true;
      }
      finally{
        if (!success)
        {
          base.Dispose(true);
        }
      }
    }
        
    /// <summary>
    /// Same as the other constructor, with a translucent red line colour and a translucent blue
    /// progress colour.
    /// </summary>
    public LineActor(Microsoft.MapPoint.Rendering3D.Host host, Microsoft.MapPoint.Geometry.VectorMath.Vector3D[] points, bool[] renderPoints, double[] distances, bool useEditPoints, double elevationOffset, WMBinding.BindingsSource source): base(source){
      bool success = false;
      try{
        Name = @"Line";
        this.useEditPoints = useEditPoints;
        stopUpdate = false;
        showLinePoints = false;
        useTwoColor = true;
        changed = true;
        fhost = host;
        progressValue = 0;
        maxSegmentVisibility = -1;
        Color c = System.Drawing.Color.FromArgb(190, 255, 0, 0);
        lineColor = c;
        Color c1 = System.Drawing.Color.FromArgb(190, 0, 0, 255);
        progressColor = c1;
        segments = new List<LineSegment>();
        segmentsMutex = new System.Threading.Mutex();
        linePoints = new List<LineActorPoint>();
        _renderPoints = new List<LineActorPoint>();
        listenerPoints = new List<WMTypes.ILocationListener>();
        box = new Microsoft.MapPoint.Geometry.Geometry2.Box2(Microsoft.MapPoint.CoordinateSystems.Wgs84CoordinateReferenceSystem.Instance);
        tmpInitPoints = points;
        tmpInitRenderPoints = renderPoints;
        tmpInitDistances = distances;
        _elevationOffset = elevationOffset;
        evaluationSegments = new List<EvaluationSegment>();
        WMAsync.Task.Factory.StartNew(initSegments);
        success = true;
      }
      finally{
        if (!success)
        {
          base.Dispose(true);
        }
      }
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing) {
      if (disposing)
      {
        try
        {
          disposeSegments();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
    #region Interface WMTypes.ILocationListener
    /// <summary>
    /// Reports the minimum corner of the bounding box as the actor's location.
    /// </summary>
    public virtual Microsoft.MapPoint.Rendering3D.LatLon Location
    {
        get
        {
            Microsoft.MapPoint.Rendering3D.LatLon loc;
            WMCoordSys.Coordinate2D c = box.MinCoordinate;
            loc = new Microsoft.MapPoint.Rendering3D.LatLon(c);
            
            return loc;
        }
    }

    public virtual void LocationChanged(double groundElevation, double objectElevation)
    {
    }

    public virtual Microsoft.MapPoint.Rendering3D.Utility.TileLevelOfDetail MaxLod
    {
        get
        {
            return Microsoft.MapPoint.Rendering3D.Utility.TileLevelOfDetail.MaxLod;
        }
    }    
    public virtual Microsoft.MapPoint.Rendering3D.Utility.TileLevelOfDetail MinLod
    {
        get
        {
            return Microsoft.MapPoint.Rendering3D.Utility.TileLevelOfDetail.MinLod;
        }
    }

    public virtual Microsoft.MapPoint.Geometry.Geometry2.Box2 BoundingArea
    {
        get
        {
            return box;
        }
    }
    public double MaxSegmentVisibility{
      get{
        return maxSegmentVisibility;
      }
      set{
        maxSegmentVisibility = value;  
      }
    }
    /// <summary>
    /// The render points; remove empties it before unregistering the actor.
    /// </summary>
    public virtual IEnumerable<WMTypes.ILocationListener> LocationList
    {
      get{
        return this.listenerPoints;
      }
    }

    #endregion //Interface WMTypes.ILocationListener

    /// <summary>
    /// Unregisters everything through remove first, which also stops a pending init task from
    /// building, then disposes and drops every chunk and highlight segment.
    /// </summary>
    private void disposeSegments() {
      List<EvaluationSegment>.Enumerator tmpVar;
      List<LineSegment>.Enumerator tmpVar1;
      System.IDisposable d;
      System.IDisposable d1;
      remove();
      tmpVar1 = segments.GetEnumerator();
      if(tmpVar1.MoveNext()){
        do{
          d1 = tmpVar1.Current;
          if(d1 != null){
            d1.Dispose();   
          }
        }while(tmpVar1.MoveNext());
      }                
      segments.Clear();
      tmpVar = evaluationSegments.GetEnumerator();
      if(tmpVar.MoveNext()){
        do{
          d = tmpVar.Current;
          if(d != null){
            d.Dispose();   
          }
        }while(tmpVar.MoveNext());
      }    
      evaluationSegments.Clear();
    }
    /// <summary>
    /// Takes the actor and its render points out of the world engine, the location processor and
    /// the processor's pending lists, read from its fields of those names, then disposes the points
    /// and empties both point lists. Chunks stay in place; disposeSegments handles them.
    /// </summary>
    public void remove(){
      int i;
      WMWMDS.LocationListenerProcessor locProcessor;
      Dictionary<WMTypes.ILocationListener, WMTypes.IMultipleLocationListener> pendingListenersLookup;
      WMUS.ReusableList<WMTypes.ILocationListener> pendingListeners;
      
      locProcessor = WMRender.Host.GetWorldMemoryDataSource(fhost).LocationProcessor;
      // Either list may be null; removals from it are then skipped.
      pendingListeners = (WMUS.ReusableList<WMTypes.ILocationListener>)Helper.getFieldValue(locProcessor, "pendingListeners");
      pendingListenersLookup = (Dictionary<WMTypes.ILocationListener, WMTypes.IMultipleLocationListener>)Helper.getFieldValue(locProcessor, "pendingListenersLookup");
      try{
        // Waits for a running init task; one that has not taken the mutex yet finds no points left
        // to build and registers nothing.
        segmentsMutex.WaitOne();
        tmpInitPoints = null;
        listenerPoints.Clear();
        fhost.WorldEngine.RemoveLocationListener(this);
        i = 0;
        if(i < linePoints.Count){
          do{
            if(linePoints[i].RenderPoint){
              fhost.WorldEngine.RemoveLocationListener(linePoints[i]);
              locProcessor.Remove(linePoints[i]);
              if(pendingListeners != null){
                pendingListeners.Remove(linePoints[i]);
              }
              if(pendingListenersLookup != null){
                pendingListenersLookup.Remove(linePoints[i]);
              }
            }
            IDisposable dis = linePoints[i] as IDisposable;
            if(dis != null){
              dis.Dispose();
            }
            ++i;
          }while(i < linePoints.Count);
        }      
        locProcessor.Remove(this);
        if(pendingListenersLookup != null){
          pendingListenersLookup.Remove(this);
        }
        if(pendingListeners != null){
          pendingListeners.Remove(this);
        }
        linePoints.Clear();
        _renderPoints.Clear();
      }
      finally{
        segmentsMutex.ReleaseMutex();
      }
    }
    /// <summary>
    /// Queues each highlight segment and chunk as an alpha renderable with its camera distance,
    /// skipping any with no position, no points, or at or beyond MaxSegmentVisibility when that is
    /// non-negative. Holds the mutex, so a frame waits while initSegments builds.
    /// </summary>
    public override void Render(WMScene.SceneState sceneState){
      WMGraphics.RenderQueues queues;
      
      LineSegment s;
      EvaluationSegment eva;
      double dist;
      WMVec.Vector3D or;

      queues = sceneState.GetData<WMGraphics.RenderQueues>();
      WMVec.Vector3D cameraPosition = sceneState.GetData<WMRender.State.CameraData>().Snapshot.Position.Vector;
      try{
        segmentsMutex.WaitOne();
        foreach(EvaluationSegment e in evaluationSegments){
          eva = (EvaluationSegment)e;    
          if((eva.Position != null)){
            WMRender.LatLonAlt pos = (WMRender.LatLonAlt)eva.Position;
            or = pos.GetVector();
            dist = WMVec.Vector3D.Distance(cameraPosition, or);
            if(!((MaxSegmentVisibility >= 0)&&(dist >= MaxSegmentVisibility))){
              if(eva.Line.Points.Count > 0){
                queues.AddAlphaRenderable(dist, eva.Line);
              }  
            }
          }        
        }      
        foreach(LineSegment segment in segments){
          s = (LineSegment)segment;
          if((s.Position != null)){
            or = s.Position.Value.GetVector();
            dist = WMVec.Vector3D.Distance(cameraPosition, or);
            if(!((MaxSegmentVisibility >= 0)&&(dist >= MaxSegmentVisibility))){
              if(s.Line1.Points.Count > 0){
                queues.AddAlphaRenderable(dist, s.Line1);  
              }
              if(s.Line2.Points.Count > 0){
                queues.AddAlphaRenderable(dist, s.Line2);  
              }
            }
          }       
        }
      }
      finally{
        segmentsMutex.ReleaseMutex();
      }
    }
    
    public override void Update(WMScene.SceneState sceneState){
      if(changed){
        changed = false;
        fhost.WorldEngine.UpdateLocationListener(this);
      }
      base.Update(sceneState);
    }
    /// <summary>
    /// index is a position in linePoints; the scan turns it into the point's position in
    /// _renderPoints, which chunks and highlight segments receive. Example: render flags true,
    /// false, true with index 2 give position 1. A point that is not a render point updates no
    /// chunk, and the scan runs before the mutex is taken.
    /// </summary>
    public void updatePoint(int index, bool onlyElevation){
      int idx;
      for(idx = 0; idx < _renderPoints.Count; ++idx){
        if(_renderPoints[idx].Index == index){
          break;
        }
      }
      int __index = idx;
      if(idx < _renderPoints.Count){
        try{
          segmentsMutex.WaitOne();
          foreach(EvaluationSegment e in evaluationSegments){
            ((EvaluationSegment)e).updatePoint(idx);
          }
          foreach(LineSegment ls in segments){
            ls.updatePoint(__index);
          }
        }
        finally{
          segmentsMutex.ReleaseMutex();
        }
      }
      // Listener refresh and OnUpdate are skipped for elevation-only edits; linePoints[index] must
      // exist here.
      if(!onlyElevation){
        if(linePoints[index].RenderPoint){
          fhost.WorldEngine.UpdateLocationListener(linePoints[index]);
        }
        if(!(stopUpdate)){
          LineActorUpdate handler = this.OnUpdate;
          if(handler != null){
            handler(this, new System.EventArgs());
          }
        }
      }
    }
    /// <summary>
    /// Copies linePoints from start up to end, stopping at the last point: with 10 points, start 8
    /// and end 20 take points 8 and 9. Before initialisation is done the segment is stored empty
    /// and initSegments fills it; a start at or past the point count leaves it empty.
    /// </summary>
    public void AddEvaluationSegment(System.Drawing.Color c, int start, int end){
      int i;
      EvaluationSegment evaSegment;
      evaSegment = new EvaluationSegment(c, start, end);
      try{
        segmentsMutex.WaitOne();
        if((tmpInitPoints == null)&&(linePoints.Count > 0)){
          i = start;
          if(start < linePoints.Count){
            for(; i <= end; ++i){
              evaSegment.Points.Add(linePoints[i]);
              if(i + 1 >= linePoints.Count){
                break;  
              }
            }
          }
          evaSegment.updateLine();                
        }      
        evaluationSegments.Add(evaSegment);
      }
      finally{
        segmentsMutex.ReleaseMutex();
      }
    }
  }
}
