/*
 * Holds the state of one import candidate: file name, training, its data list, a notice text, an
 * import flag, the import type and a temporary database. Dispose releases that database.
 */
using System;
using System.Collections.Generic;
using GARVATRO.Database;
using GARVATRO.DataModel;

namespace GARVATRO.Controls
{
   // helper class for import function
   public class ImportItem : IDisposable
   {
      #region Private Member Vars
      private DB tmpDB; // temporärer Trainingsdatenbankzugriff
      private string _filename;
      private Training _training;
      private List<TrainingData> _trainingData;
      /// <summary>
      /// Notice starts empty rather than null.
      /// </summary>
      private string _notice = "";
      private bool _canImport;

      private ImportTypeEnum _importType;
      #endregion

      #region Public Properties
      public String Filename
      {
         get { return _filename; }
         set { _filename = value; }
      }
      public Training Training
      {
         get { return _training; }
         set { _training = value; }
      }
      public List<TrainingData> TrainingData
      {
         get { return _trainingData; }
         set { _trainingData = value; }
      }
      public String Notice
      {
         get { return _notice; }
         set { _notice = value; }
      }
      public bool CanImport
      {
         get { return _canImport; }
         set { _canImport = value; }
      }
      public ImportTypeEnum ImportType
      {
         get { return _importType; }
         set { _importType = value; }
      }
      internal DB TmpDB
      {
         get { return tmpDB; }
         set { tmpDB = value; }
      }
      #endregion
      #region public Methods
      /// <summary>
      /// Closes the temporary database before disposing it, then clears the field, so calling
      /// Dispose again does nothing.
      /// </summary>
      public void Dispose()
      {
         if (tmpDB != null)
         {
            tmpDB.closeDB();
            tmpDB.Dispose();
            tmpDB = null;
         }
      }
      #endregion
   }
}
