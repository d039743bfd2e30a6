/*
 * Writes recorded trainings to disk as CSV, TCX, HRM, plain XML, zipped XML or FIT, with every
 * setting held in a WPF dependency property so a dialog can bind to it. Assigning a new Trainings
 * list runs init, which rebuilds the ExportOptions checklist and a default Filename from the first
 * training's user, device and recorded points. Changing ExportType rewrites the extension of that
 * Filename in single mode. Export then walks the trainings, picks each output path and dispatches
 * to the matching format writer. The CSV writer reads the options through isChecked, the FIT
 * writer reads AutoLap and LapEveryKM, and every writer returns false without writing when the
 * training's user is not Valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using GARVATRO.DeviceList;
using GARVATRO.DataModel;
using PELLERIX.Common;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
  /// <summary>
  /// Every setting is a dependency property, so its change callback fires only when the property
  /// value itself is replaced; ExportType and Trainings rely on those callbacks to keep Filename
  /// and ExportOptions in step.
  /// </summary>
  public class Exporter : DependencyObject
  {
    public ExportTypeEnum ExportType
    {
      get { return (ExportTypeEnum)GetValue(ExportTypeProperty); }
      set { SetValue(ExportTypeProperty, value); }
    }

    /// <summary>
    /// Defaults to etCSV; assigning a different value runs exportTypeChanged, which rewrites the
    /// extension of Filename.
    /// </summary>
    public static readonly DependencyProperty ExportTypeProperty =
        DependencyProperty.Register("ExportType", typeof(ExportTypeEnum), typeof(Exporter),
          new PropertyMetadata(ExportTypeEnum.etCSV, exportTypeChanged));
    /// <summary>
    /// The dependency property system calls this static callback, so the type check guards the cast
    /// and the work is passed on to the instance.
    /// </summary>
    private static void exportTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (sender is Exporter)
      {
        (sender as Exporter).changeFileExtension();
      }
    }

    public List<ExportOption> ExportOptions
    {
      get { return (List<ExportOption>)GetValue(ExportOptionsProperty); }
      set { SetValue(ExportOptionsProperty, value); }
    }

    /// <summary>
    /// Registered without metadata, so the shared default is null; the constructor gives each
    /// instance its own list, which init then clears and refills in place.
    /// </summary>
    public static readonly DependencyProperty ExportOptionsProperty =
        DependencyProperty.Register("ExportOptions", typeof(List<ExportOption>), typeof(Exporter));

    public bool AutoLap
    {
      get { return (bool)GetValue(AutoLapProperty); }
      set { SetValue(AutoLapProperty, value); }
    }

    /// <summary>
    /// Read only by exportFIT: when true, laps are cut every LapEveryKM kilometres instead of
    /// writing one lap for the whole session.
    /// </summary>
    public static readonly DependencyProperty AutoLapProperty =
        DependencyProperty.Register("AutoLap", typeof(bool), typeof(Exporter),
          new PropertyMetadata(false));

    public double LapEveryKM
    {
      get { return (double)GetValue(LapEveryKMProperty); }
      set { SetValue(LapEveryKMProperty, value); }
    }

    /// <summary>
    /// Defaults to 5, so with AutoLap the FIT laps close at the first points reaching 5, 10, 15 km
    /// and so on of TrainingData.Distance.
    /// </summary>
    public static readonly DependencyProperty LapEveryKMProperty =
        DependencyProperty.Register("LapEveryKM", typeof(double), typeof(Exporter),
          new PropertyMetadata(5d));

    public String Filename
    {
      get { return (String)GetValue(FilenameProperty); }
      set { SetValue(FilenameProperty, value); }
    }

    /// <summary>
    /// Holds a full file path in single mode and a folder in multi mode; the default "" stops
    /// changeFileExtension from touching it.
    /// </summary>
    public static readonly DependencyProperty FilenameProperty =
        DependencyProperty.Register("Filename", typeof(String), typeof(Exporter),
          new PropertyMetadata(""));

    public List<Training> Trainings
    {
      get { return (List<Training>)GetValue(TrainingsProperty); }
      set { SetValue(TrainingsProperty, value); }
    }

    /// <summary>
    /// Defaults to null, so the first assignment of a list is a change and always reaches
    /// trainingChanged.
    /// </summary>
    public static readonly DependencyProperty TrainingsProperty =
        DependencyProperty.Register("Trainings", typeof(List<Training>), typeof(Exporter),
          new PropertyMetadata(null,trainingChanged));

    /// <summary>
    /// init runs only when a new non-null list is assigned; adding items to the current list raises
    /// no change, so callers must assign a fresh list for init to see the trainings.
    /// </summary>
    private static void trainingChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((sender is Exporter) && (e.NewValue!=null))
      {
        (sender as Exporter).init();
      }
    }

    /// <summary>
    /// True for exactly one training; both zero and several trainings count as multi mode, in which
    /// Filename is treated as a folder.
    /// </summary>
    public bool SingleMode { get { return (Trainings.Count == 1); } }

    /// <summary>
    /// The order matters: ExportOptions must exist before Trainings is assigned, because that
    /// assignment fires trainingChanged and init clears ExportOptions. With the empty list init
    /// only fills in the full option list.
    /// </summary>
    public Exporter()
    {
      ExportOptions = new List<ExportOption>();
      Trainings = new List<Training>();
    }

    /// <summary>
    /// Removes only the first entry with that option and does nothing when it is absent, so init
    /// can remove options without checking for them first.
    /// </summary>
    private void removeOption(ExportOptionsEnum option)
    {
      for (int i = 0; i < ExportOptions.Count; i++)
      {
        if (ExportOptions[i].Option == option)
        {
          ExportOptions.RemoveAt(i);
          break;
        }
      }
    }

    /// <summary>
    /// An option that init removed is absent and counts as unchecked here, so exportCSV leaves out
    /// its summary line and its column.
    /// </summary>
    private bool isChecked(ExportOptionsEnum option)
    {
      for (int i = 0; i < ExportOptions.Count; i++)
      {
        if (ExportOptions[i].Option == option)
        {
          return ExportOptions[i].IsChecked;
        }
      }
      return false;
    }

    /// <summary>
    /// Swaps only the extension and keeps the folder and base name; for example, a path ending in
    /// run.csv in some folder becomes run.tcx in that same folder when ExportType turns to etTCX. A
    /// name with no extension simply gets one appended. In multi mode Filename is a folder, so
    /// nothing changes.
    /// </summary>
    private void changeFileExtension()
    {
      if (Filename != "" && SingleMode)
      {
        FileInfo file = new FileInfo(Filename);

        switch (ExportType)
        {
          case ExportTypeEnum.etCSV: Filename = Path.Combine(file.DirectoryName, file.Name.Substring(0, file.Name.Length - file.Extension.Length) + ".csv"); break;
          case ExportTypeEnum.etTCX: Filename = Path.Combine(file.DirectoryName, file.Name.Substring(0, file.Name.Length - file.Extension.Length) + ".tcx"); break;
          case ExportTypeEnum.etHRM: Filename = Path.Combine(file.DirectoryName, file.Name.Substring(0, file.Name.Length - file.Extension.Length) + ".hrm"); break;
          case ExportTypeEnum.etXML: Filename = Path.Combine(file.DirectoryName, file.Name.Substring(0, file.Name.Length - file.Extension.Length) + ".xml"); break;
          case ExportTypeEnum.etZippedXML: Filename = Path.Combine(file.DirectoryName, file.Name.Substring(0, file.Name.Length - file.Extension.Length) + ".zip"); break;
          case ExportTypeEnum.etFIT: Filename = Path.Combine(file.DirectoryName, file.Name.Substring(0, file.Name.Length - file.Extension.Length) + ".fit"); break;
        }
      }
    }

    /// <summary>
    /// Builds "&lt;Created as yyyy-MM-dd HH-mm&gt; -- &lt;cleaned training name&gt;.&lt;ext&gt;"
    /// inside exportDir, joined with a backslash. The timestamp prefix keeps two trainings with the
    /// same name apart unless they start in the same minute. An ExportType without a case here gets
    /// no extension.
    /// </summary>
    private String GetSingleFilename(Training t, String exportDir)
    {
      String filename = PELLERIX.Common.Helper.cleanFilename(t.Name);

      filename = t.Created.ToString("yyyy-MM-dd HH-mm") + " -- " + filename;

      switch (ExportType)
      {
        case ExportTypeEnum.etCSV: filename += ".csv"; break;
        case ExportTypeEnum.etTCX: filename += ".tcx"; break;
        case ExportTypeEnum.etHRM: filename += ".hrm"; break;
        case ExportTypeEnum.etXML: filename += ".xml"; break;
        case ExportTypeEnum.etZippedXML: filename += ".zip"; break;
        case ExportTypeEnum.etFIT: filename += ".fit"; break;
      }
      return exportDir + "\\" + filename;
    }

    /// <summary>
    /// Rebuilds the option checklist and default Filename from the first training. Options are
    /// first added in full and then removed wherever the course type, device type or recorded
    /// points show that the column would carry no data.
    /// </summary>
    private void init()
    {
      User user;

      // Clearing first means a repeated init, from a second Trainings assignment, never duplicates
      // entries.
      ExportOptions.Clear();
      // Labels come from application resources; the fourth constructor argument is false only for
      // eoTime.
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoCommonInfo, (String)Application.Current.Resources["DataLabel_CommonInfo"],true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoTime, (String)Application.Current.Resources["DataLabel_PointInTime"],true,false));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoPower,(String)Application.Current.Resources["DataLabel_Power"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoDistance,(String)Application.Current.Resources["DataLabel_Distance"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoSpeed,(String)Application.Current.Resources["DataLabel_Speed"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoEnergy,(String)Application.Current.Resources["DataLabel_Energy"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoRPM,(String)Application.Current.Resources["DataLabel_RPM"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoGrade,(String)Application.Current.Resources["DataLabel_Grade"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoGear,(String)Application.Current.Resources["DataLabel_Gear"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoPulse,(String)Application.Current.Resources["DataLabel_Pulse"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoPulsePercent,(String)Application.Current.Resources["DataLabel_PulsePercentTraining"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoTargetPulseArea, (String)Application.Current.Resources["DataLabel_TargetPulseArea"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoRPMArea, (String)Application.Current.Resources["DataLabel_RPMArea"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoMaxPulse, (String)Application.Current.Resources["DataLabel_MaxPulse"], true,true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoAutoPower, (String)Application.Current.Resources["DataLabel_AutoPower2"], true, true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoHeight, (String)Application.Current.Resources["DataLabel_Height"], true, true));
      ExportOptions.Add(new ExportOption(ExportOptionsEnum.eoHeightUp, (String)Application.Current.Resources["DataLabel_HeightUp"], true, true));


      // With no trainings only the full option list is built, and Filename keeps its current
      // value.
      if (Trainings.Count > 0)
      {
        // Every later decision rests on the first training and its user, even when several
        // trainings are exported with the same options.
        user = Trainings[0].Parent;

        // For an invalid user the full option list stays and Filename is not set.
        if (user.Valid)
        {
          DirectoryInfo exportDir = null;

          if (user.ExportDir != "")
          {
            exportDir = new DirectoryInfo(user.ExportDir);
          }
          else
          {
            // Falls back to a subfolder of the user's documents folder when the user has no export
            // folder configured.
            exportDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ELNERIO");
          }
          // Single mode proposes a complete file path; multi mode proposes only the folder, and
          // Export adds a generated name for each training.
          if (SingleMode)
          {
            Filename = GetSingleFilename(Trainings[0], exportDir.FullName);
          }
          else
          {
            Filename = exportDir.FullName;
          }
          // The device type is looked up by the training's DeviceID and drives the column pruning
          // below.
          DeviceType devType = DeviceFactory.DeviceList.devTypeByDevID(Trainings[0].DeviceID);
          // Gear and AutoPower are kept only for height-profile or route-network courses on
          // dtErgoMeter or dtPitchCrossTrainer devices, and AutoPower additionally needs
          // UseAutoPower on the training.
          if ((Trainings[0].CourseType == CourseTypes.ctHeightProfile || Trainings[0].CourseType == CourseTypes.ctHeightProfile2 || Trainings[0].CourseType == CourseTypes.ctRouteNetwork)
            && (devType == DeviceType.dtErgoMeter || devType == DeviceType.dtPitchCrossTrainer))
          {
            if (!(Trainings[0].UseAutoPower))
            {
              removeOption(ExportOptionsEnum.eoAutoPower);
            }
          }
          else
          {
            removeOption(ExportOptionsEnum.eoGear);
            removeOption(ExportOptionsEnum.eoAutoPower);
          }
          
          // Courses other than height profile and route network lose both height columns; Grade
          // survives there only on dtLaufband and dtPitchCrossTrainer devices.
          if (Trainings[0].CourseType != CourseTypes.ctHeightProfile && Trainings[0].CourseType != CourseTypes.ctHeightProfile2 && Trainings[0].CourseType != CourseTypes.ctRouteNetwork)
          {
            removeOption(ExportOptionsEnum.eoHeight);
            removeOption(ExportOptionsEnum.eoHeightUp);

            if (devType != DeviceType.dtLaufband && devType != DeviceType.dtPitchCrossTrainer)
            {
              removeOption(ExportOptionsEnum.eoGrade);
            }
          }
          // dtLaufband devices never get Power or RPM columns, whatever the course type.
          if (devType == DeviceType.dtLaufband)
          {
            removeOption(ExportOptionsEnum.eoPower);
            removeOption(ExportOptionsEnum.eoRPM);
          }
          // Scans the raw points for the three flags; a column stays only when at least one point
          // carries that kind of data.
          List<TrainingData> points = Trainings[0].getPoints();

          bool ok4 = false;
          bool ok1 = false;
          bool ok2 = false;

          foreach (TrainingData point in points)
          {
            if (point.WithMaxPulse) ok4 = true;
            if (point.WithPulseArea) ok1 = true;
            if (point.WithRPMArea) ok2 = true;
            // Stops the scan as soon as all three flags are found, since no later point can change
            // the outcome.
            if (ok4 && ok1 && ok2) break;
          }

          if (!ok4)
          {
            removeOption(ExportOptionsEnum.eoMaxPulse);
          }
          if (!ok1)
          {
            removeOption(ExportOptionsEnum.eoTargetPulseArea);
          }
          if (!ok2)
          {
            removeOption(ExportOptionsEnum.eoRPMArea);
          }
        }
      }
    }

    /// <summary>
    /// Writes every training in the current ExportType and returns true only if each one succeeded.
    /// </summary>
    public bool Export()
    {
      int exportCount = 0;

      foreach (Training t in Trainings)
      {
        try
        {
          // In single mode Filename is the target file itself; otherwise it is the folder handed
          // to GetSingleFilename for each training.
          String filename = Filename;
          if (!SingleMode)
          {
            filename = GetSingleFilename(t, Filename);
          }
          switch (ExportType)
          {
            // Each writer returns false for an invalid user, which adds nothing to the count; an
            // ExportType without a case here also counts nothing, so Export then returns false.
            case ExportTypeEnum.etCSV: exportCount += (exportCSV(t, filename) == true) ? 1 : 0; break;
            case ExportTypeEnum.etTCX: exportCount += (exportTCX(t, filename) == true) ? 1 : 0; break;
            case ExportTypeEnum.etHRM: exportCount += (exportHRM(t, filename) == true) ? 1 : 0; break;
            case ExportTypeEnum.etXML: exportCount += (exportXML(t, filename) == true) ? 1 : 0; break;
            case ExportTypeEnum.etZippedXML: exportCount += (exportZippedXML(t, filename) == true) ? 1 : 0; break;
            case ExportTypeEnum.etFIT: exportCount += (exportFIT(t, filename) == true) ? 1 : 0; break;
          }

        }
        catch (Exception ex)
        {
          // A failure on one training is only traced, and the loop goes on with the next one; that
          // training is missing from exportCount, so the overall result turns false.
          Trace.WriteLine("Exporter::Export(): Error => " + ex.Message);
          Trace.WriteLine(ex.StackTrace);
        }
      }

      // For an empty Trainings list both sides are 0, so Export returns true without writing
      // anything.
      return (exportCount == Trainings.Count);
    }

    /// <summary>
    /// Writes an optional summary block, then a semicolon-separated table with one row per second
    /// of averaged data. Which lines and columns appear depends on the ExportOptions entries that
    /// are present and checked.
    /// </summary>
    private bool exportCSV(Training t, String filename)
    {
      User user = t.Parent;
      ResourceDictionary res = Application.Current.Resources;

      if (user.Valid)
      {
        // Any existing file is deleted first, so an old export is replaced rather than appended
        // to.
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
          file.Delete();
        }

        // A StreamWriter given Encoding.UTF8 writes a byte order mark at the start of the file.
        TextWriter writer = new StreamWriter(file.FullName, false, Encoding.UTF8);
        // AverageFilteringOneSec reduces the raw points to one-second values; the summary and the
        // table both use this filtered list.
        TrainingDataFilter dataFilter = new TrainingDataFilter(t.getPoints());
        dataFilter.AverageFilteringOneSec();
        List<TrainingData> list = dataFilter.Data;

        // eoCommonInfo is never removed by init, so this block depends only on the user's
        // checkbox.
        if (isChecked(ExportOptionsEnum.eoCommonInfo))
        {
          // The resource strings serve as composite format strings; the arguments fill their
          // placeholders.
          writer.WriteLine((String)res["Export_Name"], user.Name,user.FirstName);
          writer.WriteLine((String)res["Export_Weight"], t.UserWeight);
          writer.WriteLine((String)res["Export_Age"], t.UserAge);
          writer.WriteLine((String)res["Export_Device"], DeviceFactory.DeviceList.getClassDescription(t.DeviceID), DeviceFactory.DeviceList.getDeviceName(t.DeviceID));

          Track track = new Track();
          // An empty CourseID skips the lookup; when no valid track results, the training's own
          // name serves as the course name.
          if (t.CourseID != "")
          {
            track.getByCourseID((ulong)Convert.ToInt64(t.CourseID));
          }
          if (track.Valid)
          {
            writer.WriteLine((String)res["Export_CourseName"], track.Name);
            writer.WriteLine((String)res["Export_CourseComment1"], track.Comment1);
            writer.WriteLine((String)res["Export_CourseComment2"], track.Comment2);
          }
          else
          {
            writer.WriteLine((String)res["Export_CourseName"], t.Name);
          }

          CourseTypes courseType = t.CourseType;
          // The course-type line is built in pieces: the label first, then the type text, ended by
          // the WriteLine after the switch. Course types without a case leave only the label.
          writer.Write((String)res["Export_CourseType"]);
          switch (courseType)
          {
            case CourseTypes.ctFitness: writer.Write((String)res["Export_CourseType_Fitness"]); break;
            case CourseTypes.ctSport: writer.Write((String)res["Export_CourseType_Sport"]); break;
            case CourseTypes.ctWalking: writer.Write((String)res["Export_CourseType_Walking"]); break;
            case CourseTypes.ctRunning: writer.Write((String)res["Export_CourseType_Running"]); break;
            case CourseTypes.ctPulse: writer.Write((String)res["Export_CourseType_Pulse"]); break;
            case CourseTypes.ctHeightProfile:
            case CourseTypes.ctHeightProfile2:
            case CourseTypes.ctRouteNetwork:
              // Animated course types print one shared format filled with the gear-set name; an
              // unknown gear set fills it with an empty string.
              switch ((GearSet)t.GearSet)
              {
                case GearSet.gsRennrad: writer.Write((String)res["Export_CourseType_Animation"], (String)res["Export_CourseType_GSRacer"]); break;
                case GearSet.gsTourenrad : writer.Write((String)res["Export_CourseType_Animation"], (String)res["Export_CourseType_GSTouring"]); break;
                case GearSet.gsMTB: writer.Write((String)res["Export_CourseType_Animation"],(String)res["Export_CourseType_GSMTB"]); break;
                case GearSet.gsRacer2014: writer.Write((String)res["Export_CourseType_Animation"], (String)res["Export_CourseType_GSRacer2014"]); break;
                default: writer.Write((String)res["Export_CourseType_Animation"],""); break;
              }
              break;
          }
          writer.WriteLine();

          // Shows the power factor and its unit when realistic calculation is on, otherwise the
          // text for "off".
          writer.WriteLine((String)res["Export_RealityFactor"], (t.RealisticCalculation ? string.Format("{0:D} {1}", t.PowerFactor, (String)res["RealityFactorUnit"]) : (String)res["RealityFactorUnitOff"]));

          writer.WriteLine((String)res["Export_Date"], t.Created.ToString("dd.MM.yyyy HH:mm:ss"));
          // Splits the duration in seconds into hours, minutes and seconds; for example, 3725 s
          // gives 1, 2 and 5.
          writer.WriteLine((String)res["Export_Duration"], t.Duration / 3600, (t.Duration % 3600) / 60, t.Duration % 60);
          // The distance is converted by the user's settings, and the unit label follows
          // RouteUnit.
          writer.WriteLine((String)res["Export_Distance"], user.getDistance(t.Distance), user.RouteUnit == RouteUnit.ruKM ? (String)res["DataUnit_Distance"] : (String)res["DataUnit_Distance_Miles"]);
          // Energy is converted by the user and truncated to an integer, with the unit label
          // following EnergyUnit.
          writer.WriteLine((String)res["Export_Energy"], (int)user.getEnergy(t.EnergyUse), user.EnergyUnit == EnergyUnit.euJ ? (String)res["DataUnit_Energy"] : (String)res["DataUnit_Energy_kcal"]);

          if (t.HasRecoveryValues)
          {
            writer.WriteLine((String)res["Export_Recovery"], t.RecoveryNote, t.RecoveryStart, t.RecoveryEnd, t.RecoveryDiff);
          }

          // Double quotes are doubled, the CSV way of writing a quote inside a quoted field.
          String notice = t.Notice;
          if ((notice != null) && (notice != ""))
          {
            writer.WriteLine((String)res["Export_Note"], notice.Replace("\"", "\"\""));
          }

          writer.WriteLine();

          writer.WriteLine();
          writer.WriteLine((String)res["Export_AvMaxMinHeader"]);

          double value;
          double max;
          double min;

          // Despite the names, max tracks the largest value, value tracks the smallest (seeded
          // with the first sample) and min sums all samples so it can be turned into the average.
          // For example, powers 100, 150, 120 print average 123, maximum 150 and minimum 100.
          if (isChecked(ExportOptionsEnum.eoPower))
          {
            max = 0; min = 0; value = 0;
            for (int i = 0; i < list.Count; i++)
            {
              double item = list[i].Power;
              if (i == 0)
              {
                value = item;
              }
              if (item > max) max = item;
              if (item < value) value = item;
              min += item; 
            }

            writer.WriteLine((String)res["Export_AvMaxMinPower"], (int)(min / list.Count), (int)max, (int)value);
          }

          // Pulse samples of 0 are skipped, so the first non-zero pulse seeds the minimum and the
          // average runs only over counted samples. For example, pulses 0, 80, 100 give average
          // 90, maximum 100 and minimum 80; with no non-zero pulse, all three print as 0.
          if (isChecked(ExportOptionsEnum.eoPulse))
          {
            max = 0; min = 0; value = 0; int count=0;
            for (int i = 0; i < (int)list.Count; i++)
            {
              double item = list[i].Pulse;
              if(item>0)
              {
                if (value==0) value = item;
                if (item > max) max = item;
                if (item < value) value = item;
                min += item;
                count++;
              }
            }
            if (count>0) min/=(double)count;

            writer.WriteLine((String)res["Export_AvMaxMinPulse"], (int)min, (int)max, (int)value);
          }

          if (isChecked(ExportOptionsEnum.eoRPM))
          {
            max = 0; min = 0; value = 0;
            for (int i = 0; i < list.Count; i++)
            {
              double item = list[i].RPM;
              if (i == 0)
              {
                value = item;
              }
              if (item > max) max = item;
              if (item < value) value = item;
              min += item;
            }

            // Here the sum is truncated to an int before an integer division; for example, RPM
            // 80.6 and 90.6 sum to 171.2, which prints as 171 / 2 = 85.
            writer.WriteLine((String)res["Export_AvMaxMinRPM"], (int)min / list.Count, (int)max, (int)value);
          }
          // Same scheme as pulse: zero percentages are skipped and the average runs over the
          // counted samples only.
          if (isChecked(ExportOptionsEnum.eoPulsePercent))
          {
            max = 0; min = 0; value = 0; int count=0;
            for (int i = 0; i < (int)list.Count; i++)
            {
              double item = list[i].PulsePercent;
              if (item>0)
              {
                if (value==0) value = item;
                if (item > max) max = item;
                if (item < value && item>0) value = item;
                min += item;
                count++;
              }
            }
            if (count>0) min/=(double)count;
            writer.WriteLine((String)res["Export_AvMaxMinPulsePercent"], (int)min, (int)max, (int)value);
          }
          if (isChecked(ExportOptionsEnum.eoGear))
          {
            // The seed of 20 for the minimum is replaced by the first gear sample, so the printed
            // minimum always comes from the data.
            max = 0; min = 0; value = 20;
            for (int i = 0; i < list.Count; i++)
            {
              double item = list[i].Gear;
              if (i == 0)
              {
                value = item;
              }
              if (item > max) max = item;
              if (item < value) value = item;
              min += item;
            }
            writer.WriteLine((String)res["Export_AvMaxMinGear"], (int)min / list.Count, (int)max, (int)value);
          }
          if (isChecked(ExportOptionsEnum.eoSpeed))
          {
            max = 0; min = 0; value = 0;
            for (int i = 0; i < list.Count; i++)
            {
              double item = list[i].Speed;
              if (i == 0)
              {
                value = item;
              }
              if (item > max) max = item;
              if (item < value) value = item;
              min += item;
            }
            // The unit label is the first argument here; the average, maximum and minimum speeds
            // all pass through user.getSpeed.
            writer.WriteLine((String)res["Export_AvMaxMinSpeed"], user.RouteUnit == RouteUnit.ruKM ? (String)res["DataUnit_Speed"] : (String)res["DataUnit_Speed_Miles"], user.getSpeed(min/list.Count,true,0), user.getSpeed(max,true,0), user.getSpeed(value,true,0));
          }
          if (isChecked(ExportOptionsEnum.eoGrade))
          {
            max = 0; min = 0; value = 0;
            for (int i = 0; i < list.Count; i++)
            {
              double item = list[i].Grade;
              if (i == 0)
              {
                value = item;
              }
              if (item > max) max = item;
              if (item < value) value = item;
              min += item;
            }
            // Unlike the other lines, the grade average is passed as a double without truncation,
            // while maximum and minimum are cast to int.
            writer.WriteLine((String)res["Export_AvMaxMinGrade"], min/list.Count, (int)max, (int)value);
          }
          if (isChecked(ExportOptionsEnum.eoHeight))
          {
            max = 0; min = 0; value = 0;
            for (int i = 0; i < list.Count; i++)
            {
              double item = list[i].Height;
              if (i == 0)
              {
                value = item;
              }
              if (item > max) max = item;
              if (item < value) value = item;
              min += item;
            }
            writer.WriteLine((String)res["Export_AvMaxMinHeight"],min / list.Count, (int)max, (int)value);
          }
          writer.WriteLine();
        }

        // The header row always starts with the time column; every further header comes from a
        // resource and appears under the same option checks as the row values below, so columns
        // and headers line up.
        writer.Write((String)res["Export_TableHeaderTime"]);
        if (isChecked(ExportOptionsEnum.eoPower))
        {
          writer.Write((String)res["Export_TableHeaderPower"]);
        }

        if (isChecked(ExportOptionsEnum.eoDistance))
        {
          if (user.RouteUnit == RouteUnit.ruKM)
            writer.Write(string.Format((String)res["Export_TableHeaderDistance"],(String)res["DataUnit_Distance"]));
          else
            writer.Write(string.Format((String)res["Export_TableHeaderDistance"], (String)res["DataUnit_Distance_Miles"]));
        }

        if (isChecked(ExportOptionsEnum.eoSpeed))
        {
          if (user.RouteUnit == RouteUnit.ruKM)
            writer.Write(string.Format((String)res["Export_TableHeaderSpeed"], (String)res["DataUnit_Speed"]));
          else
            writer.Write(string.Format((String)res["Export_TableHeaderSpeed"], (String)res["DataUnit_Speed_Miles"]));
        }

        if (isChecked(ExportOptionsEnum.eoEnergy))
        {
          if (user.EnergyUnit == EnergyUnit.euJ)
            writer.Write(string.Format((String)res["Export_TableHeaderEnergy"], (String)res["DataUnit_Energy"]));
          else
            writer.Write(string.Format((String)res["Export_TableHeaderEnergy"], (String)res["DataUnit_Energy_kcal"]));
        }

        if (isChecked(ExportOptionsEnum.eoRPM))
        {
          writer.Write((String)res["Export_TableHeaderRPM"]);
        }
        if (isChecked(ExportOptionsEnum.eoGrade))
        {
          writer.Write((String)res["Export_TableHeaderGrade"]);
        }
        if (isChecked(ExportOptionsEnum.eoGear))
        {
          writer.Write((String)res["Export_TableHeaderGear"]);
        }
        if (isChecked(ExportOptionsEnum.eoPulse))
        {
          writer.Write((String)res["Export_TableHeaderPulse"]);
        }
        if (isChecked(ExportOptionsEnum.eoPulsePercent))
        {
          writer.Write((String)res["Export_TableHeaderPulsePercent"]);
        }
        if(isChecked(ExportOptionsEnum.eoMaxPulse))
        {
          writer.Write((String)res["Export_TableHeaderMaxPulse"]);
        }
        if (isChecked(ExportOptionsEnum.eoTargetPulseArea))
        {
          writer.Write((String)res["Export_TableHeaderTargetPulse"]);
        }
        if (isChecked(ExportOptionsEnum.eoRPMArea))
        {
          writer.Write((String)res["Export_TableHeaderTargetRPM"]);
        }
        if (isChecked(ExportOptionsEnum.eoAutoPower))
        {
          writer.Write((String)res["Export_TableHeaderAutoPower"]);
        }
        if (isChecked(ExportOptionsEnum.eoHeight))
        {
          writer.Write((String)res["Export_TableHeaderHeight"]);
        }
        if (isChecked(ExportOptionsEnum.eoHeightUp))
        {
          writer.Write((String)res["Export_TableHeaderHeightUp"]);
        }

        writer.WriteLine();


        // Running total of height gained: only rises from one row to the next are added. For
        // example, heights 100, 105, 103, 110 give 0, 5, 5, 12.
        double up = 0;
        for (int i = 0; i < list.Count; i++)
        {
          if ((i > 0) && (list[i].Height > list[i - 1].Height))
          {
            up += list[i].Height - list[i - 1].Height;
          }

          // PointInTime is truncated to whole seconds and printed as hh:mm:ss; for example, 3725
          // prints as 01:02:05.
          int pit = (int)list[i].PointInTime;
          writer.Write("{0:D2}:{1:D2}:{2:D2}", pit / 3600, (pit % 3600) / 60, pit % 60);
          if (isChecked(ExportOptionsEnum.eoPower))
          {
            // Each value is prefixed with ';'. No NumberFormatInfo is passed here, so the decimals
            // in F1 columns follow the writer's culture, unlike the TCX and HRM writers.
            writer.Write(";{0:D}", (int)list[i].Power);
          }
          if (isChecked(ExportOptionsEnum.eoDistance))
          {
            writer.Write(";{0:F1}", user.getDistance(list[i].Distance));
          }
          if (isChecked(ExportOptionsEnum.eoSpeed))
          {
            writer.Write(";{0:F1}",user.getSpeed(list[i].Speed,true,0));
          }
          if (isChecked(ExportOptionsEnum.eoEnergy))
          {
            writer.Write(";{0:D}",(int)user.getEnergy(list[i].Energy));
          }
          if (isChecked(ExportOptionsEnum.eoRPM))
          {
            writer.Write(";{0:D}", (int)list[i].RPM);
          }
          if (isChecked(ExportOptionsEnum.eoGrade))
          {
            writer.Write(";{0:F1}", list[i].Grade);
          }
          if (isChecked(ExportOptionsEnum.eoGear))
          {
            writer.Write(";{0:D}", list[i].Gear);
          }
          if (isChecked(ExportOptionsEnum.eoPulse))
          {
            writer.Write(";{0:D}", (int)list[i].Pulse);
          }
          if (isChecked(ExportOptionsEnum.eoPulsePercent))
          {
            writer.Write(";{0:D}",(int)list[i].PulsePercent);
          }
          if (isChecked(ExportOptionsEnum.eoMaxPulse))
          {
            writer.Write(";{0:D}",(int)list[i].MaxPulse);
          }
          if (isChecked(ExportOptionsEnum.eoTargetPulseArea))
          {
            // The target pulse area and the RPM area each take two columns, minimum then maximum,
            // under their single option.
            writer.Write(";{0:D};{1:D}", (int)list[i].PulseAreaMin, (int)list[i].PulseAreaMax);
          }
          if (isChecked(ExportOptionsEnum.eoRPMArea))
          {
            writer.Write(";{0:D};{1:D}", (int)list[i].RPMAreaMin, (int)list[i].RPMAreaMax);
          }
          if (isChecked(ExportOptionsEnum.eoAutoPower))
          {
            writer.Write(";{0:D}", list[i].AutoPower);
          }
          if (isChecked(ExportOptionsEnum.eoHeight))
          {
            writer.Write(";{0:F0}",list[i].Height);
          }
          if (isChecked(ExportOptionsEnum.eoHeightUp))
          {
            writer.Write(";{0:F0}", up);
          }
          writer.WriteLine();
        }
        writer.Close();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Builds a TCX document holding one activity with a single lap, whose totals come from
    /// t.Statistics, and one trackpoint per second of averaged data, then saves it over any
    /// existing file.
    /// </summary>
    private bool exportTCX(Training t, String filename)
    {
      User user = t.Parent;

      if (user.Valid)
      {
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
          file.Delete();
        }

        // A period as decimal separator keeps all numbers in the XML independent of the current
        // culture.
        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.NumberDecimalSeparator = ".";

        // Core elements go into the v2 namespace; the speed and watts extensions go into v2A,
        // which the root declares under the ns2 prefix.
        String v2 = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
        String v2A = "http://www.garmin.com/xmlschemas/ActivityExtension/v2";
        String ns2 = "";

        XmlDocument document = Helper.createEmptyDocument();

        XmlElement root = document.CreateElement("TrainingCenterDatabase", v2);
        Helper.addAttribute(document, root, "xmlns:ns2", v2A);
        Helper.addAttribute(document, root, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
        document.AppendChild(root);
        
        XmlElement activities = Helper.addElement(document, root, ns2, "Activities", v2);
        
        XmlElement activity = Helper.addElement(document, activities, ns2, "Activity", v2);

        GARVATRO.DeviceList.Device device = DeviceFactory.DeviceList.getDeviceByID(t.DeviceID);
        DeviceClass dc = DeviceFactory.DeviceList.getClassByName(device.ClassName);
        DeviceType devType = dc.DeviceTypeEnum;

        // ErgoMeter and PitchCrossTrainer devices export as Biking, dtLaufband as Running, and
        // every other type as Other.
        switch (devType)
        {
          case DeviceType.dtErgoMeter :
          case DeviceType.dtPitchCrossTrainer: Helper.addAttribute(document, activity, "Sport", "Biking"); break;
          case DeviceType.dtLaufband: Helper.addAttribute(document, activity, "Sport", "Running"); break;
          default: Helper.addAttribute(document, activity, "Sport", "Other"); break;
        }

        // The literal T and Z in the format mark a UTC timestamp, matching CreatedUTC; the same
        // string serves as the activity Id and the lap StartTime.
        Helper.addElement(document, activity, ns2, "Id", v2,t.CreatedUTC.ToString("yyyy-MM-ddTHH:mm:ssZ"));


        XmlElement lap = Helper.addElement(document, activity, ns2, "Lap", v2);

        Helper.addAttribute(document, lap, "StartTime", t.CreatedUTC.ToString("yyyy-MM-ddTHH:mm:ssZ"));
        Helper.addElement(document, lap, ns2, "TotalTimeSeconds", v2,t.Duration.ToString());
        // Training distance is multiplied by 1000 to get metres.
        Helper.addElement(document, lap, ns2, "DistanceMeters", v2, (t.Distance * 1000.0).ToString("F0", nfi));
        // Dividing by 3.6 turns km/h into m/s, the unit also noted on AvgSpeed below.
        Helper.addElement(document, lap, ns2, "MaximumSpeed", v2, ((double)(t.Statistics.Speed_Max / 3.6)).ToString("F2", nfi));
        Helper.addElement(document, lap, ns2, "Calories", v2, (t.EnergyUse * 0.2388).ToString("F0", nfi));

        XmlElement hrav = Helper.addElement(document, lap, ns2, "AverageHeartRateBpm", v2);
        Helper.addElement(document, hrav, ns2, "Value", v2, t.Statistics.Pulse_Avg.ToString("F0", nfi));
        XmlElement hrmax = Helper.addElement(document, lap, ns2, "MaximumHeartRateBpm", v2);
        Helper.addElement(document, hrmax, ns2, "Value", v2, t.Statistics.Pulse_Max.ToString("F0", nfi));

        Helper.addElement(document, lap, ns2, "Intensity", v2, "Active");
        if (devType == DeviceType.dtErgoMeter || devType == DeviceType.dtPitchCrossTrainer)
        {
          // Lap cadence is written only for the cycling-type devices, as in each trackpoint.
          Helper.addElement(document, lap, ns2, "Cadence", v2, t.Statistics.RPM_Avg.ToString("F0", nfi));
        }
          Helper.addElement(document, lap, ns2, "TriggerMethod", v2, "Manual");

        XmlElement track = Helper.addElement(document, lap, ns2, "Track", v2);

        // Trackpoints use the same one-second averaging as the CSV export.
        TrainingDataFilter dataFilter = new TrainingDataFilter(t.getPoints());
        dataFilter.AverageFilteringOneSec();
        
        foreach (TrainingData d in dataFilter.Data)
        {
          XmlElement trackpoint = Helper.addElement(document, track, ns2, "Trackpoint", v2);
          // Each point's time is the training's UTC start plus its PointInTime in seconds.
          DateTime time = t.CreatedUTC + TimeSpan.FromSeconds(d.PointInTime);
          Helper.addElement(document, trackpoint, ns2, "Time", v2, time.ToString("yyyy-MM-ddTHH:mm:ssZ"));
          // Position and altitude exist only for height-profile and route-network courses;
          // latitude comes from PositionGeo.Y and longitude from PositionGeo.X.
          if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 || t.CourseType == CourseTypes.ctRouteNetwork)
          {
            XmlElement position = Helper.addElement(document, trackpoint, ns2, "Position", v2);
            Helper.addElement(document, position, ns2, "LatitudeDegrees", v2, d.PositionGeo.Y.ToString("F6", nfi));
            Helper.addElement(document, position, ns2, "LongitudeDegrees", v2, d.PositionGeo.X.ToString("F6", nfi));
            Helper.addElement(document, trackpoint, ns2, "AltitudeMeters", v2, d.Height.ToString("F0", nfi));

          }
          Helper.addElement(document, trackpoint, ns2, "DistanceMeters", v2, (d.Distance * 1000.0).ToString("F0", nfi));
          
          // A pulse of 0 means no reading, so the heart-rate element is left out rather than
          // written as 0.
          if(d.Pulse>0)
          {
            XmlElement hr = Helper.addElement(document, trackpoint, ns2, "HeartRateBpm", v2);
            Helper.addElement(document, hr, ns2, "Value", v2, d.Pulse.ToString("F0", nfi));
          }

          if (devType == DeviceType.dtErgoMeter || devType == DeviceType.dtPitchCrossTrainer)
          {
            Helper.addElement(document, trackpoint, ns2, "Cadence", v2, d.RPM.ToString("F0", nfi));
          }

          // Each trackpoint gets a TPX extension with speed in m/s; watts come from Power on
          // cycling-type devices, from AvPower on dtRuderGeraet, and are left out for the rest.
          XmlElement exttrkpt = Helper.addElement(document, trackpoint, ns2, "Extensions", v2);
          XmlElement tpx = Helper.addElement(document, exttrkpt, ns2, "TPX", v2A);
          Helper.addElement(document, tpx, ns2, "Speed", v2A, (d.Speed / 3.6).ToString("F2", nfi));
          if (devType == DeviceType.dtErgoMeter || devType == DeviceType.dtPitchCrossTrainer)
          {
            Helper.addElement(document, tpx, ns2, "Watts", v2A, d.Power.ToString("F0", nfi));
          }
          if(devType==DeviceType.dtRuderGeraet)
          {
            Helper.addElement(document, tpx, ns2, "Watts", v2A, d.AvPower.ToString("F0", nfi));
          }
        }

        // The lap extensions hold each value in its own LX element; average and maximum watts come
        // from the same per-device sources as the trackpoint watts.
        XmlElement exts = Helper.addElement(document, lap, ns2, "Extensions", v2);
        XmlElement lxCadMax = Helper.addElement(document, exts, ns2, "LX", v2A);
        Helper.addElement(document, lxCadMax, ns2, "MaxBikeCadence", v2A, t.Statistics.RPM_Max.ToString("F0", nfi));
        XmlElement lxAvgVelo = Helper.addElement(document, exts, ns2, "LX", v2A);
        Helper.addElement(document, lxAvgVelo, ns2, "AvgSpeed", v2A, (t.Statistics.Speed_Avg / 3.6).ToString("F2", nfi));//m/s
        if (devType == DeviceType.dtErgoMeter || devType == DeviceType.dtPitchCrossTrainer)
        {
          XmlElement lxAvgWatt = Helper.addElement(document, exts, ns2, "LX", v2A);
          Helper.addElement(document, lxAvgWatt, ns2, "AvgWatts", v2A,  t.Statistics.Power_Avg.ToString("F0",nfi));
          XmlElement lxMaxWatt = Helper.addElement(document, exts, ns2, "LX", v2A);
          Helper.addElement(document, lxMaxWatt, ns2, "MaxWatts", v2A,  t.Statistics.Power_Max.ToString("F0",nfi));
        }
        if (devType == DeviceType.dtRuderGeraet)
        {
          XmlElement lxAvgWatt = Helper.addElement(document, exts, ns2, "LX", v2A);
          Helper.addElement(document, lxAvgWatt, ns2, "AvgWatts", v2A, t.Statistics.AvPower_Avg.ToString("F0", nfi));
          XmlElement lxMaxWatt = Helper.addElement(document, exts, ns2, "LX", v2A);
          Helper.addElement(document, lxMaxWatt, ns2, "MaxWatts", v2A, t.Statistics.AvPower_Max.ToString("F0", nfi));
        }
        // Notes are added after the Lap, so they follow it inside Activity.
        if (t.Notice != "")
        {
          Helper.addElement(document, activity, ns2, "Notes", v2, t.Notice);
        }
        // Training/QuickWorkoutResults repeats the total time and distance already given on the
        // lap.
        XmlElement training = Helper.addElement(document, activity, ns2, "Training", v2);
        Helper.addAttribute(document, training, "VirtualPartner", "false");
        XmlElement qwr = Helper.addElement(document, training, ns2, "QuickWorkoutResults", v2);
        Helper.addElement(document, qwr, ns2, "TotalTimeSeconds", v2, t.Duration.ToString());
        Helper.addElement(document, qwr, ns2, "DistanceMeters", v2, (t.Distance * 1000.0).ToString("F0", nfi));

        document.Save(file.FullName);
        return true;
      }
      return false;

    }

    /// <summary>
    /// Writes a sectioned text file: fixed [Params] header values with the start, length and the
    /// user's pulse limits, a [Note], [Trip] totals, and tab-separated [HRData] rows, one per
    /// second of averaged data.
    /// </summary>
    private bool exportHRM(Training t, String filename)
    {
      User user = t.Parent;

      if (user.Valid)
      {
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
          file.Delete();
        }

        GARVATRO.DeviceList.Device device = DeviceFactory.DeviceList.getDeviceByID(t.DeviceID);
        DeviceClass dc = DeviceFactory.DeviceList.getClassByName(device.ClassName);
        DeviceType devType = dc.DeviceTypeEnum;

        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.NumberDecimalSeparator = ".";

        // ASCII encoding means characters outside ASCII in the note are not kept as written.
        TextWriter writer = new StreamWriter(file.FullName, false, Encoding.ASCII);

        // The fixed values in this section are written as they stand; only date, start time,
        // length, the pulse limits and weight come from the training and user.
        writer.WriteLine("[Params]");
        writer.WriteLine("Version=107");
        writer.WriteLine("Monitor=22");
        writer.WriteLine("SMode=111111100");
        // Date and start time use the local Created value, not CreatedUTC as in TCX and FIT.
        writer.WriteLine("Date=" + t.Created.ToString("yyyyMMdd"));
        writer.WriteLine("StartTime=" + t.Created.ToString("HH:mm:ss.f"));
        // TimeSpan.ToString gives the hh:mm:ss form, with a day prefix for trainings of a day or
        // more.
        writer.WriteLine("Length=" + t.DurationTS.ToString());
        // Interval=1 matches the one-second rows written under [HRData].
        writer.WriteLine("Interval=1");
        writer.WriteLine("Upper1=0");
        writer.WriteLine("Lower1=0");
        writer.WriteLine("Upper2=0");
        writer.WriteLine("Lower2=0");
        writer.WriteLine("Upper3=0");
        writer.WriteLine("Lower3=0");
        writer.WriteLine("Timer1=0:00:00.0");
        writer.WriteLine("Timer2=0:00:00.0");
        writer.WriteLine("Timer3=0:00:00.0");
        writer.WriteLine("ActiveLimit=0");
        writer.WriteLine("MaxHR=" + user.UsedMaxPulse);
        writer.WriteLine("RestHR=" + user.IdlePulse);
        writer.WriteLine("StartDelay=0");
        writer.WriteLine("VO2max=0");
        writer.WriteLine("Weight=" + t.UserWeight.ToString("F0", nfi));

        writer.WriteLine();

        writer.WriteLine("[Note]");
        String notice = t.Notice;
        // The note is cut to at most 250 characters and written on a single line.
        writer.WriteLine(notice.Substring(0, (notice.Length > 250) ? 250 : notice.Length));
        writer.WriteLine();

        writer.WriteLine("[Trip]");
        // The Trip values are scaled by the factors shown and rounded with a period as decimal
        // separator.
        writer.WriteLine((t.Distance * 10.0).ToString("F0", nfi));
        writer.WriteLine((t.Statistics.Height_Max - t.Statistics.Height_Min).ToString("F0", nfi));
        writer.WriteLine(t.Duration.ToString());
        writer.WriteLine((t.Statistics.Height_Avg).ToString("F0", nfi));
        writer.WriteLine((t.Statistics.Height_Max).ToString("F0", nfi));

        writer.WriteLine((t.Statistics.Speed_Avg * 128.0).ToString("F0", nfi));
        writer.WriteLine((t.Statistics.Speed_Max * 128.0).ToString("F0", nfi));
        writer.WriteLine("0");
        writer.WriteLine();

        TrainingDataFilter dataFilter = new TrainingDataFilter(t.getPoints());
        dataFilter.AverageFilteringOneSec();
        List<TrainingData> list = dataFilter.Data;
        writer.WriteLine("[HRData]");
        // Seven tab-separated fields, the last two always 0; F0 rounds every value to a whole
        // number.
        String strFormat = "{0:F0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t0\t0";
          
          foreach (TrainingData td in list)
        {
          // Rows hold pulse, speed times 10, cadence, height and power; on dtRuderGeraet strokes
          // per minute replace RPM and AvPower replaces Power.
          writer.WriteLine(
            String.Format(strFormat, // HRM 1.20 - Editor does not accept decimals
            td.Pulse,
            td.Speed * 10.0,
            (devType == DeviceType.dtRuderGeraet) ? td.StrokesPerMinute : td.RPM,
            td.Height,
            (devType == DeviceType.dtRuderGeraet) ? td.AvPower : td.Power));
         }
        writer.Close();
        return true;
      
      }
      return false;
    }

    /// <summary>
    /// Builds FIT messages for the file, user profile, laps, session, sport and activity plus one
    /// record per raw point, then encodes them in a fixed order. Laps are cut by distance when
    /// AutoLap is true, otherwise one lap covers the whole session.
    /// </summary>
    private bool exportFIT(Training t, String filename)
    {
      User user = t.Parent;

      if (user.Valid)
      {
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
          file.Delete();
        }

        GARVATRO.DeviceList.Device device = DeviceFactory.DeviceList.getDeviceByID(t.DeviceID);
        DeviceClass dc = DeviceFactory.DeviceList.getClassByName(device.ClassName);
        DeviceType devType = dc.DeviceTypeEnum;

        // Device types without a case below keep FitnessEquipment.
        Dynastream.Fit.Sport sport = Dynastream.Fit.Sport.FitnessEquipment;

        switch (devType)
        {
          case DeviceType.dtErgoMeter:
          case DeviceType.dtPitchCrossTrainer:
            sport = Dynastream.Fit.Sport.Cycling;
            break;
          case DeviceType.dtLaufband:
            sport = Dynastream.Fit.Sport.Running;
            break;
          case DeviceType.dtRuderGeraet:
            sport = Dynastream.Fit.Sport.Rowing;
            break;

        }

        Dynastream.Fit.FileCreatorMesg fileCreatorMesg = new Dynastream.Fit.FileCreatorMesg();
        fileCreatorMesg.SetSoftwareVersion(30420); // GARVATRO 3.0 	

        Dynastream.Fit.FileIdMesg fileIdMesg = new Dynastream.Fit.FileIdMesg();
        fileIdMesg.SetManufacturer(255); // Development - see https://github.com/garmin/fit-java-sdk/blob/version16.20/com/garmin/fit/Manufacturer.java
        fileIdMesg.SetType(Dynastream.Fit.File.Activity);
        fileIdMesg.SetProductName("GARVATRO 3.0");
        fileIdMesg.SetTimeCreated(new Dynastream.Fit.DateTime(t.CreatedUTC));

        // The session runs from CreatedUTC to CreatedUTC plus Duration seconds; distance is
        // converted to metres.
        Dynastream.Fit.SessionMesg sessionMesg = new Dynastream.Fit.SessionMesg();
        sessionMesg.SetMessageIndex(0);
        sessionMesg.SetStartTime(new Dynastream.Fit.DateTime(t.CreatedUTC));
        // session is only a second reference to sessionMesg, so the timestamp lands on the same
        // message.
        Dynastream.Fit.SessionMesg session = (sessionMesg);
        session.SetTimestamp(new Dynastream.Fit.DateTime( t.CreatedUTC.AddSeconds(t.Duration)));
        sessionMesg.SetTotalDistance((float)t.Distance*1000);
        sessionMesg.SetTotalElapsedTime(t.Duration);
        sessionMesg.SetTotalTimerTime(t.Duration);
        sessionMesg.SetEvent(Dynastream.Fit.Event.Lap);
        sessionMesg.SetEventType(Dynastream.Fit.EventType.Stop);
        sessionMesg.SetSport(sport);
        sessionMesg.SetSubSport(Dynastream.Fit.SubSport.VirtualActivity);
        sessionMesg.SetTrigger(Dynastream.Fit.SessionTrigger.ActivityEnd);
        // Calories use the same 0.2388 factor as TCX, rounded to a whole number.
        sessionMesg.SetTotalCalories( (ushort)System.Math.Round( t.EnergyUse * 0.2388));
        // Intensity factor, normalized power, threshold power and TSS are written only when the
        // training has a functional threshold power.
        if(t.HasFunctionalThresholdPower)
        {
          sessionMesg.SetIntensityFactor((float)t.IntensityFactor);
          sessionMesg.SetNormalizedPower((ushort)System.Math.Round( t.Statistics.NormalizedPower));
          sessionMesg.SetThresholdPower((ushort)t.FunctionalThresholdPower);
          sessionMesg.SetTrainingStressScore((float)t.TrainingStressScore);
        }

        Dynastream.Fit.SportMesg sportMesg = new Dynastream.Fit.SportMesg();
        sportMesg.SetSport(sport);
        sportMesg.SetSubSport(Dynastream.Fit.SubSport.VirtualActivity);

        Dynastream.Fit.ActivityMesg activityMesg = new Dynastream.Fit.ActivityMesg();
        activityMesg.SetTimestamp(new Dynastream.Fit.DateTime(t.CreatedUTC.AddSeconds(t.Duration)));
        activityMesg.SetTotalTimerTime(t.Duration);
        activityMesg.SetEventType(Dynastream.Fit.EventType.Stop);
        activityMesg.SetType(Dynastream.Fit.Activity.Manual);
        activityMesg.SetEvent(Dynastream.Fit.Event.Activity);
        activityMesg.SetNumSessions(1);
        Dynastream.Fit.UserProfileMesg userProfileMesg = null;

        userProfileMesg = new Dynastream.Fit.UserProfileMesg();
        userProfileMesg.SetAge((byte)t.UserAge);
        userProfileMesg.SetGender(user.Gender == UserGender.ugFemale ? Dynastream.Fit.Gender.Female : Dynastream.Fit.Gender.Male);
        // User height is divided by 100 before it goes into the profile.
        userProfileMesg.SetHeight((float)(user.Height / 100.0));
        userProfileMesg.SetHeightSetting(Dynastream.Fit.DisplayMeasure.Metric);
        userProfileMesg.SetPowerSetting(Dynastream.Fit.DisplayPower.Watts); // Leistung (W/Watts)
        userProfileMesg.SetSpeedSetting(Dynastream.Fit.DisplayMeasure.Metric);
        userProfileMesg.SetWeight((float)t.UserWeight);
        userProfileMesg.SetHeightSetting(Dynastream.Fit.DisplayMeasure.Metric);
        userProfileMesg.SetElevSetting(Dynastream.Fit.DisplayMeasure.Metric);
        userProfileMesg.SetDistSetting(Dynastream.Fit.DisplayMeasure.Metric);

        List<Dynastream.Fit.RecordMesg> listRecordMesg = new List<Dynastream.Fit.RecordMesg>();

        // Records use the raw points, not the one-second filtered list that the other formats use.
        List<TrainingData> list = t.getPoints();
        foreach (TrainingData d in list)
        {
          Dynastream.Fit.RecordMesg recordMesg = new Dynastream.Fit.RecordMesg();
          // Definition of semicircles: http://gis.stackexchange.com/questions/84005/convert-wgs84-into-fit-semicircles
		      // Degrees to semicircles (WGS84 in FIT)
		      // Lat_semicircles = Lat_degree * (2^31/180)
		      // Long_semicircles = Long_degree * (2^31/180)

          if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2)
          {
            // Degrees become FIT semicircles through the factor in the comment above; for example,
            // 45 degrees gives 45 × 2147483648 / 180 = 536870912. Positions are written only for
            // ctHeightProfile and ctHeightProfile2, not for route networks as in TCX.
            recordMesg.SetPositionLat((int)System.Math.Round(d.PositionGeo.Y * (2147483648d / 180))); // Nord = (+), Süd = (-)
            recordMesg.SetPositionLong((int)System.Math.Round(d.PositionGeo.X * (2147483648d / 180))); // Ost = (+), West = (-)
            recordMesg.SetAltitude((float)d.Height); // Höhe (m) ! not enhanced
            recordMesg.SetEnhancedAltitude((float)d.Height); // Höhe (m) ! enhanced
          }
          // Heart rate, cadence and power are set only when positive, so zero readings stay unset
          // in the record.
          if (d.Pulse>0)
          {
            recordMesg.SetHeartRate((byte)d.Pulse); // Herzfrequenz (bpm)
          }
          if (d.RPM>0)
          {
            recordMesg.SetCadence((byte)d.RPM); // Trittfrequenz (rpm)
          }
          if (d.Power>0)
          {
            recordMesg.SetPower((ushort)d.Power); // Leistung (W)
          }

          recordMesg.SetTimestamp(new Dynastream.Fit.DateTime(t.CreatedUTC.AddSeconds(d.PointInTime)));
          recordMesg.SetDistance((float)d.DistanceInMeter);
          recordMesg.SetSpeed((float)d.Speed / 3.6f);
          // Derives the record's activity type from the sport chosen above; rowing and all other
          // sports both map to FitnessEquipment.
          if (sportMesg.GetSport() == Dynastream.Fit.Sport.Cycling)
          {
            recordMesg.SetActivityType(Dynastream.Fit.ActivityType.Cycling);
          }
          else if (sportMesg.GetSport() == Dynastream.Fit.Sport.Running)
          {
            recordMesg.SetActivityType(Dynastream.Fit.ActivityType.Running);
          }
          else if (sportMesg.GetSport() == Dynastream.Fit.Sport.Rowing)
          {
            recordMesg.SetActivityType(Dynastream.Fit.ActivityType.FitnessEquipment);
          }
          else
          {
            recordMesg.SetActivityType(Dynastream.Fit.ActivityType.FitnessEquipment);
          }
          recordMesg.SetEnhancedSpeed((float)d.Speed / 3.6f);
          // A grade of 0 is left unset.
          if (d.Grade != 0)
          {
            recordMesg.SetGrade((float)d.Grade);
          }

          listRecordMesg.Add(recordMesg);
        }

        List<Dynastream.Fit.LapMesg> listLapMesg = new List<Dynastream.Fit.LapMesg>();

        // Walks the raw points and closes a lap at the first point whose Distance reaches mark +
        // LapEveryKM. Speed, cadence and heart-rate statistics and the height figures are
        // collected per lap and reset whenever a new lap starts.
        if (AutoLap == true)
        {
          double mark = 0;
          // lastLap is the point where the previous lap ended, or the first point for the first
          // lap; time, calories and distance of a lap are differences from it.
          TrainingData lastLap = null;
          Dynastream.Fit.LapMesg lap = null;
          PELLERIX.CommonPCL.AvMinMax speedStats = new PELLERIX.CommonPCL.AvMinMax();
          PELLERIX.CommonPCL.AvMinMax cadenceStats = new PELLERIX.CommonPCL.AvMinMax();
          PELLERIX.CommonPCL.AvMinMax heartRateStats= new PELLERIX.CommonPCL.AvMinMax();
          heartRateStats.ExcludeValue = 0;
          double ascent = 0;
          double descent = 0;
          double startHeight = 0;
          double maxHeight = 0;
          double minHeight = 0;
          double lastHeight = 0;
          bool firstLap = true;

          foreach (TrainingData d in list)
          {
            // A null lap means the previous one was just closed; this point opens the next lap and
            // sets its start time.
            if (lap == null)
            {
              speedStats.Clear();
              cadenceStats.Clear();
              heartRateStats.Clear();

              if (firstLap == true)
              {
                lastLap = d;
                firstLap = false;
              }
              lap = new Dynastream.Fit.LapMesg();
              lap.SetSport(sport);
              lap.SetEvent(Dynastream.Fit.Event.Lap);
              lap.SetEventType(Dynastream.Fit.EventType.Stop);
              lap.SetStartTime(new Dynastream.Fit.DateTime(t.CreatedUTC.AddSeconds(d.PointInTime)));
              if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 && list.Count > 2)
              {
                ascent = 0;
                descent = 0;
                startHeight = d.Height;
                maxHeight = d.Height;
                minHeight = d.Height;
                lastHeight = d.Height;
              }
            }
            // Every point feeds speed; cadence only when above 0; pulse goes to heartRateStats,
            // whose ExcludeValue is set to 0.
            speedStats.addValue(d.Speed);

            if (d.RPM>0)
            {
              cadenceStats.addValue(d.RPM);
            }

            heartRateStats.addValue(d.Pulse);
            if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 && list.Count > 2)
            {
              // Rises add to ascent and falls add to descent, each against the previous point's
              // height; the lap's opening point sets lastHeight to itself, so it adds nothing.
              double delta = d.Height - lastHeight;
              if (delta > 0)
              {
                ascent += delta;
              }
              delta = lastHeight - d.Height;
              if (delta > 0)
              {
                descent += delta;
              }
              if (d.Height < minHeight)
              {
                minHeight = d.Height;
              }
              if (d.Height > maxHeight)
              {
                maxHeight = d.Height;
              }
              lastHeight = d.Height;
            }


            // With LapEveryKM 5, the first point at or past 5 km closes lap 1 and moves mark to 5;
            // the next point at or past 10 km closes lap 2, and so on.
            if (d.Distance >= mark + this.LapEveryKM)
            {
              lap.SetLapTrigger(Dynastream.Fit.LapTrigger.Distance);
              lap.SetTimestamp(new Dynastream.Fit.DateTime(t.CreatedUTC.AddSeconds(d.PointInTime)));
              lap.SetTotalElapsedTime(d.PointInTime - lastLap.PointInTime);
              // Calories are the difference of the rounded cumulative energies at the two boundary
              // points.
              lap.SetTotalCalories((ushort)(System.Math.Round(d.Energy * 0.2388) - System.Math.Round(lastLap.Energy * 0.2388)));
              lap.SetTotalDistance((float)(d.DistanceInMeter - lastLap.DistanceInMeter));

              lap.SetEnhancedAvgSpeed((float)speedStats.Average / 3.6f);
              lap.SetEnhancedMaxSpeed((float)speedStats.Maximum / 3.6f);
              lap.SetMaxHeartRate((byte)System.Math.Round(heartRateStats.Maximum));
              lap.SetAvgHeartRate((byte)System.Math.Round(heartRateStats.Average));
              if(cadenceStats.HasValues)
              {
                lap.SetAvgCadence((byte)System.Math.Round(cadenceStats.Average));
                lap.SetMaxCadence((byte)System.Math.Round(cadenceStats.Maximum));
              }

              if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 && list.Count > 2)
              {
                lap.SetStartPositionLat((int)System.Math.Round(lastLap.PositionGeo.Y * (Math.Pow(2, 31) / 180)));
                lap.SetStartPositionLong((int)System.Math.Round(lastLap.PositionGeo.X * (Math.Pow(2, 31) / 180)));
                lap.SetEndPositionLat((int)System.Math.Round(d.PositionGeo.Y * (Math.Pow(2, 31) / 180)));
                lap.SetEndPositionLong((int)System.Math.Round(d.PositionGeo.X * (Math.Pow(2, 31) / 180)));
                lap.SetEnhancedMinAltitude((float)minHeight);
                lap.SetEnhancedMaxAltitude((float)maxHeight);
                lap.SetTotalAscent((ushort)ascent);
                lap.SetTotalDescent((ushort)descent);
              }

              listLapMesg.Add(lap);
              // mark moves forward by exactly LapEveryKM, not to the point's actual distance, so
              // boundaries stay on the fixed grid.
              mark += LapEveryKM;
              lap = null;
              // The closing point becomes the start reference of the next lap, while the next
              // lap's statistics begin with the following point.
              lastLap = d;
            }
          }


          // Points after the last boundary form a final partial lap ending at the last point; when
          // the last point closed a lap itself, lap is null and nothing more is added.
          if (lap != null)
          {
            TrainingData endPoint = list.Last<TrainingData>();
            lap.SetLapTrigger(Dynastream.Fit.LapTrigger.Distance);
            lap.SetTimestamp(new Dynastream.Fit.DateTime(t.CreatedUTC.AddSeconds(endPoint.PointInTime)));
            lap.SetTotalElapsedTime(endPoint.PointInTime - lastLap.PointInTime);
            lap.SetTotalCalories((ushort)(System.Math.Round(endPoint.Energy * 0.2388) - System.Math.Round(lastLap.Energy * 0.2388)));
            lap.SetTotalDistance((float)(endPoint.DistanceInMeter - lastLap.DistanceInMeter));

            lap.SetEnhancedAvgSpeed((float)speedStats.Average / 3.6f);
            lap.SetEnhancedMaxSpeed((float)speedStats.Maximum / 3.6f);
            lap.SetMaxHeartRate((byte)System.Math.Round(heartRateStats.Maximum));
            lap.SetAvgHeartRate((byte)System.Math.Round(heartRateStats.Average));
            if(cadenceStats.HasValues)
            {
              lap.SetAvgCadence((byte)System.Math.Round(cadenceStats.Average));
              lap.SetMaxCadence((byte)System.Math.Round(cadenceStats.Maximum));
            }
            if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 && list.Count > 2)
            {
              lap.SetStartPositionLat((int)System.Math.Round(lastLap.PositionGeo.Y * (Math.Pow(2, 31) / 180)));
              lap.SetStartPositionLong((int)System.Math.Round(lastLap.PositionGeo.X * (Math.Pow(2, 31) / 180)));
              lap.SetEndPositionLat((int)System.Math.Round(endPoint.PositionGeo.Y * (Math.Pow(2, 31) / 180)));
              lap.SetEndPositionLong((int)System.Math.Round(endPoint.PositionGeo.X * (Math.Pow(2, 31) / 180)));
              lap.SetEnhancedMinAltitude((float)minHeight);
              lap.SetEnhancedMaxAltitude((float)maxHeight);
              lap.SetTotalAscent((ushort)ascent);
              lap.SetTotalDescent((ushort)descent);
            }

            listLapMesg.Add(lap);
          }
        }
        else
        {
          // Without AutoLap one lap spans the whole session, with totals and speed, pulse and
          // cadence figures taken from t.Statistics.
          Dynastream.Fit.LapMesg lap = new Dynastream.Fit.LapMesg();
          lap.SetTimestamp(new Dynastream.Fit.DateTime(t.CreatedUTC.AddSeconds(t.Duration)));
          lap.SetSport(sport);
          lap.SetEvent(Dynastream.Fit.Event.Lap);
          lap.SetEventType(Dynastream.Fit.EventType.Stop);
          lap.SetLapTrigger(Dynastream.Fit.LapTrigger.SessionEnd);
          lap.SetStartTime(new Dynastream.Fit.DateTime(t.CreatedUTC));
          lap.SetTotalElapsedTime(t.Duration);
          lap.SetTotalCalories((ushort)System.Math.Round( t.EnergyUse * 0.2388));
          lap.SetTotalDistance((float)(t.Distance * 1000));

          lap.SetEnhancedAvgSpeed( (float)t.Statistics.Speed_Avg / 3.6f);
          lap.SetEnhancedMaxSpeed( (float)t.Statistics.Speed_Max / 3.6f);
          lap.SetMaxHeartRate((byte)System.Math.Round(t.Statistics.Pulse_Max));
          lap.SetAvgHeartRate((byte)System.Math.Round(t.Statistics.Pulse_Avg));
          // Cadence is written only when the average RPM is positive.
          if ((t.Statistics.RPM_Avg > 0))
          {
            lap.SetAvgCadence((byte)System.Math.Round(t.Statistics.RPM_Avg));
            lap.SetMaxCadence((byte)System.Math.Round(t.Statistics.RPM_Max));
          }
          if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 && list.Count > 2)
          {
            TrainingData startPoint = list[0];
            lap.SetStartPositionLat((int)System.Math.Round(startPoint.PositionGeo.Y * (Math.Pow(2, 31) / 180)));
            lap.SetStartPositionLong((int)System.Math.Round(startPoint.PositionGeo.X * (Math.Pow(2, 31) / 180)));
            TrainingData endPoint = list[(int)(list.Count - 1)];
            lap.SetEndPositionLat((int)System.Math.Round(endPoint.PositionGeo.Y * (Math.Pow(2, 31) / 180)));
            lap.SetEndPositionLong((int)System.Math.Round(endPoint.PositionGeo.X * (Math.Pow(2, 31) / 180)));
            // Minimum and maximum altitude are taken over all raw points with LINQ.
            double minAlt = list.Min<TrainingData>(a => a.Height);
            double maxAlt = list.Max<TrainingData>(a => a.Height);
            lap.SetEnhancedMinAltitude((float)minAlt);
            lap.SetEnhancedMaxAltitude((float)maxAlt);

            // Two passes over the points, each skipping the first point, add all rises to ascent
            // and all falls to descent; for example, heights 100, 110, 105 give ascent 10 and
            // descent 5.
            double ascent = 0;
            double descent = 0;
            double lastHeight = 0;
            bool firstLap = true;
            foreach (var d in list)
            {
              if (!firstLap == true)
              {
                double delta = d.Height - lastHeight;
                if (delta > 0)
                {
                  ascent += delta;
                }
              }
              lastHeight = d.Height;
              firstLap = false;
            }
            lastHeight = 0;
            firstLap = true;
            foreach (var d in list)
            {
              if (!firstLap == true)
              {
                double delta = lastHeight - d.Height;
                if (delta > 0)
                {
                  descent += delta;
                }
              }
              lastHeight = d.Height;
              firstLap = false;
            }

            lap.SetTotalAscent((ushort)ascent);
            lap.SetTotalDescent((ushort)descent);
          }

          listLapMesg.Add(lap);
        }

        // The file is opened with FileMode.Create, so any file already at the path is truncated.
        Dynastream.Fit.Encode encode = new Dynastream.Fit.Encode(Dynastream.Fit.ProtocolVersion.V20);
        FileStream fitDest = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
        encode.Open(fitDest);
        // Messages are encoded in this order: file creator, file id, user profile, laps, session,
        // sport, activity, then all records.
        encode.Write(fileCreatorMesg);
        encode.Write(fileIdMesg);
        encode.Write(userProfileMesg);
        encode.Write(listLapMesg);
        encode.Write(sessionMesg);
        encode.Write(sportMesg);
        encode.Write(activityMesg);
        encode.Write(listRecordMesg);
        // Encode.Close finishes the FIT data on the open stream, so it has to run before the
        // FileStream is closed.
        encode.Close();

        fitDest.Close();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes the user through user.toXml, passing a list holding only this training's ID, inside a
    /// KWTDBExport/Users/User wrapper.
    /// </summary>
    private bool exportXML(Training t, String filename)
    {
      User user = t.Parent;

      if (user.Valid)
      {
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
          file.Delete();
        }

        List<int> trainings = new List<int>();
        trainings.Add(t.ID);

        // UTF8Encoding(false) writes no byte order mark.
        XmlWriter writer = XmlWriter.Create(file.FullName, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
        // The XML declaration is written by hand as a processing instruction at the very start.
        writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

        writer.WriteStartElement("KWTDBExport");
        writer.WriteStartElement("Users");
        writer.WriteStartElement("User");
        user.toXml(writer, trainings,true);
        // The three end calls close User, Users and KWTDBExport, in that order.
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Flush();
        writer.Close();
        writer.Dispose();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Builds the same XML as exportXML in memory and stores it in a zip archive as the single
    /// entry content.xml.
    /// </summary>
    private bool exportZippedXML(Training t, String filename)
    {
      User user = t.Parent;

      if (user.Valid)
      {
        FileInfo file = new FileInfo(filename);
        if (file.Exists)
        {
          file.Delete();
        }

        List<int> trainings = new List<int>();
        trainings.Add(t.ID);

        MemoryStream ms = new MemoryStream();

        XmlWriter writer = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
        writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

        writer.WriteStartElement("KWTDBExport");
        writer.WriteStartElement("Users");
        writer.WriteStartElement("User");
        user.toXml(writer, trainings,true);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndDocument();
        // Flush pushes the buffered XML into the memory stream before the zip reads it.
        writer.Flush();

        // Rewinding is needed because the zip entry reads the stream from its current position,
        // which sits at the end after writing.
        ms.Position = 0;

        Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile();
        zip.AddEntry("content.xml", ms);
        // The entry's stream is read when the archive is saved, so the writer and the memory
        // stream are disposed only afterwards.
        zip.Save(file.FullName);
        zip.Dispose();
        writer.Dispose();
        ms.Dispose();
        return true;
      }
      return false;
    }
  }
}
