using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PELLERIX.Common;
using static ZendaNix.ErgoStick.CardReaderNative;

namespace ZendaNix.ErgoStick
{
    /// <summary>
    /// Reading and writing the chip card. The card holds the profile as userprofile.xml (the card
    /// format of UserProfile) and the training sessions as training.xml (a trainings element with
    /// one training element per session, as on V2 sticks). Both are copied through a local folder.
    /// </summary>
    public partial class CardData
    {
        public const string CardProfileFile = "userprofile.xml";
        public const string CardTrainingFile = "training.xml";

        private static string localFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ErgoStickCard");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Reads profile and sessions from the card; they replace the held ones only when both
        /// were read. The result goes to OnCardDataReadyStatus on the main thread.
        /// </summary>
        private unsafe void ReadCardData()
        {
            tdeElnerioCardErrors retVal;
            var card = GetCard();

            retVal = (tdeElnerioCardErrors)InitializeCard(card, 0);
            if (retVal == tdeElnerioCardErrors.KC_NO_ERROR)
            {
                string profilePath = Path.Combine(localFolder(), CardProfileFile);
                string trainingPath = Path.Combine(localFolder(), CardTrainingFile);
                retVal = (tdeElnerioCardErrors)ReadCardFile(card, CardProfileFile, profilePath);
                if (retVal == tdeElnerioCardErrors.KC_NO_ERROR)
                {
                    retVal = (tdeElnerioCardErrors)ReadCardFile(card, CardTrainingFile, trainingPath);
                }
                if (retVal == tdeElnerioCardErrors.KC_NO_ERROR)
                {
                    try
                    {
                        UserProfile profile = new UserProfile();
                        profile.ProfileFileName = profilePath;
                        XmlDocument doc = new XmlDocument();
                        doc.Load(trainingPath);
                        List<TrainingSession> sessions = new List<TrainingSession>();
                        foreach (XmlElement training in Helper.getElements(doc.DocumentElement, "training"))
                        {
                            sessions.Add(StickData.readTrainingSession(training));
                        }
                        if (profile.loadFromFile())
                        {
                            profileData = profile;
                            trainingSessions = sessions;
                        }
                        else
                        {
                            retVal = tdeElnerioCardErrors.KC_ERR_READ_FAILED;
                        }
                    }
                    catch (Exception)
                    {
                        retVal = tdeElnerioCardErrors.KC_ERR_READ_FAILED;
                    }
                }
            }
            CloseCard(card, 0);
            Helper.callDelegate(cardDataReadyStatus, retVal);
        }

        /// <summary>
        /// Writes the profile back and rewrites the session file: sessions flagged for deletion
        /// are left out, imported ones are marked. The result goes to OnCardDataReadyStatus on
        /// the main thread.
        /// </summary>
        private unsafe void WriteCardData()
        {
            tdeElnerioCardErrors retVal;
            var card = GetCard();

            retVal = (tdeElnerioCardErrors)InitializeCard(card, 0);
            if (retVal == tdeElnerioCardErrors.KC_NO_ERROR)
            {
                string profilePath = Path.Combine(localFolder(), CardProfileFile);
                string trainingPath = Path.Combine(localFolder(), CardTrainingFile);
                try
                {
                    profileData.saveToFile(profilePath);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(trainingPath);
                    foreach (XmlElement training in Helper.getElements(doc.DocumentElement, "training"))
                    {
                        string id = Helper.getElementValue(training, "id", false);
                        foreach (TrainingSession ts in trainingSessions)
                        {
                            if (ts.ID.ToString() == id)
                            {
                                if (ts.DoDelete)
                                {
                                    doc.DocumentElement.RemoveChild(training);
                                }
                                else if (ts.IsImported)
                                {
                                    StickData.setText(doc, training, "imported", "1");
                                }
                                break;
                            }
                        }
                    }
                    doc.Save(trainingPath);
                    retVal = (tdeElnerioCardErrors)WriteCardFile(card, profilePath, CardProfileFile);
                    if (retVal == tdeElnerioCardErrors.KC_NO_ERROR)
                    {
                        retVal = (tdeElnerioCardErrors)WriteCardFile(card, trainingPath, CardTrainingFile);
                    }
                }
                catch (Exception)
                {
                    retVal = tdeElnerioCardErrors.KC_ERR_FILE_NOT_FOUND;
                }
            }
            CloseCard(card, 0);
            Helper.callDelegate(cardDataReadyStatus, retVal);
        }
    }
}
