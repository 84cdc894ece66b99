/*
 * Drives a patient status bar by wrapping a cntPatient control and swapping its icons and labels.
 * The icons are images looked up in SettingsCore.DContentRes by IMAGELIST names. The constructor
 * copies the control's images into static fields, sets default indicators through Initialization,
 * and takes over the control's static tap events. Callers then push readings through HeartRate,
 * BlueTooth, BatteryPercentage and the other setters. Taps are re-raised as this class's own
 * static events. The control reference and the last view are static, so every instance acts on the
 * most recently wrapped control.
 */
using NLog;
using Cyrinor.database;
using Xamarin.Forms;

namespace Cyrinor.views
{
    public class PagePatientView : ContentView
    {
        Exam myExam;
        static controls.cntPatient myCntPatient; 
        /// <summary>
        /// Most recently constructed view, kept so that the next constructor can detach its
        /// handlers from the static cntPatient events.
        /// </summary>
        static PagePatientView current;

        /// <summary>
        /// Static aliases of the control's images; each constructor overwrites the ones it assigns,
        /// so they refer to the last wrapped control.
        /// </summary>
        public static Image imgBatteryPercentage, imgLeadFail, imgHeart, imgBlueTooth, imgPrintCounter, imgSound, imgPatient, imgLinkCounter, imgAlarm;

        public PagePatientView(controls.cntPatient control)
        {
            // myCntPatient is static, so building a second view repoints every existing instance's
            // methods at the new control.
            myCntPatient = control;
            imgBatteryPercentage = myCntPatient.imgBatteryPercentage;
            imgLeadFail = myCntPatient.imgLeadFail;
            imgHeart = myCntPatient.imgHeart;
            imgBlueTooth = myCntPatient.imgBlueTooth;
            imgSound = myCntPatient.imgSound;
            imgPatient = myCntPatient.imgPatient;
            imgLinkCounter = myCntPatient.imgLinkCounter;
            imgAlarm = myCntPatient.imgAlarm;

            // Must follow the static image assignments, because QRS, Saturation and the
            // LinkCounter setter clear their images through those static fields.
            Initialization();
            Content = myCntPatient;

            // Static events of cntPatient: a new view takes the handlers over from the one before,
            // so a tap is forwarded once.
            if (current != null)
            {
                // Detaching the previous view's handlers first keeps each tap from being forwarded
                // by more than one view.
                controls.cntPatient.IDEvent -= current.Patient_MouseDown;
                controls.cntPatient.SOUNDEvent -= current.Sound_MouseDown;
                controls.cntPatient.ALARMEvent -= current.Alarm_MouseDown;
            }
            current = this;
            controls.cntPatient.IDEvent += Patient_MouseDown;
            controls.cntPatient.SOUNDEvent += Sound_MouseDown;
            controls.cntPatient.ALARMEvent += Alarm_MouseDown;
        }

        public void Initialization()
        {
            // Defaults: a battery value of 0 shows BATT_0, since 0 is not above 10. The heart
            // label reads "0" and the link icon is unchecked. Alarm and QRS sound follow the saved
            // settings.
            BatteryPercentage(0);
            HeartRate(0);
            BlueTooth(false, false, false);
            Alarms(SettingsCore.Alarms);
            QRS(true);
            Sound(SettingsCore.QrsSound);
            PrintCounter(0);
            LinkCounter = 0;
            myCntPatient.imgPatient.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.PATIENT_1.ToString()];
            Saturation(false);
        }

        /// <summary>
        /// Write-only; it stores the exam and shows its FullName, so a null value fails when
        /// FullName is read.
        /// </summary>
        public Exam Exam
        {
            set
            {
                myExam = value;
                myCntPatient.lblPatient.Text = myExam.FullName;
            }
        }

        public void SetMessage(Enumeration.LOG_LEVEL eLog, string sLog)
        {
            // The font size is read from settings on every call, so a changed FontNamedSize
            // applies from the next message on.
            myCntPatient.lblMessage.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            myCntPatient.lblMessage.Text = sLog;
        }

        public static event System.EventHandler IDEvent;

        /// <summary>
        /// Re-raises the control's tap as a static event with this view as sender; the original
        /// sender and args are not passed on.
        /// </summary>
        public void Patient_MouseDown(object sender, System.EventArgs e)
        {
            IDEvent(this, new System.EventArgs());
        }

        public static event System.EventHandler SOUNDEvent;

        public void Sound_MouseDown(object sender, System.EventArgs e)
        {
            SOUNDEvent(this, new System.EventArgs());
        }

        public static event System.EventHandler ALARMEvent;

        public void Alarm_MouseDown(object sender, System.EventArgs e)
        {
            ALARMEvent(this, new System.EventArgs());
        }


        public void HeartRate(int heartRate)
        {
            myCntPatient.lblHeart.Text = heartRate.ToString();
        }

        /// <summary>
        /// With BlueTooth false the unchecked icon shows whatever the other flags are. Otherwise
        /// isUSB picks the USB or BT icon, and only crypted == true picks the CRYP variant. For
        /// example, (true, true, null) gives USB_CLEAN.
        /// </summary>
        public void BlueTooth(bool BlueTooth, bool isUSB, bool? crypted)
        {
            if (BlueTooth)
            {
                if (!isUSB)
                {
                    if (crypted == true)
                        myCntPatient.imgBlueTooth.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BT_CRYP.ToString()];
                    else
                        myCntPatient.imgBlueTooth.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BT_CLEAN.ToString()];
                }
                else
                {
                    if (crypted == true)
                        myCntPatient.imgBlueTooth.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.USB_CRYP.ToString()];
                    else
                        myCntPatient.imgBlueTooth.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.USB_CLEAN.ToString()];
                }
            }
            else {
                myCntPatient.imgBlueTooth.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.USB_BT_UNCHECK.ToString()];
            }
        }
        
        public void Alarms(bool alarmOn)
        {
            if (alarmOn)
                myCntPatient.imgAlarm.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.HR_ALARM_ON.ToString()];
            else
                myCntPatient.imgAlarm.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.HR_ALARM_OFF.ToString()];
        }

        public void PrintCounter(short counter)
        {
        }

        /// <summary>
        /// The label text is the only storage for the count, and empty text reads as 0.
        /// </summary>
        public short LinkCounter
        {
            get
            {
                if (myCntPatient.lblLinkCounter.Text == string.Empty)
                    return 0;
                else
                return short.Parse(myCntPatient.lblLinkCounter.Text);
            }
            set
            {
                // Clearing the text here is what makes the getter return 0 again. A value such as
                // 3 instead shows the link icon and "3".
                if (value == 0)
                {
                    imgLinkCounter.Source = null;
                    myCntPatient.lblLinkCounter.Text = string.Empty;
                }
                else
                {
                    imgLinkCounter.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.PUNTGRIGIO_LINK_BT.ToString()];
                    myCntPatient.lblLinkCounter.Text = value.ToString();
                }
            }
        }
        public void Sound(bool sound)
        {
            if (sound)
                myCntPatient.imgSound.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.QRS_SOUND_ON.ToString()];
            else
                myCntPatient.imgSound.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.QRS_SOUND_OFF.ToString()];
        }

        /// <summary>
        /// Only the heart icon changes; the rate shown by HeartRate stays as it is.
        /// </summary>
        public void QRS(bool qrs)
        {
            if (qrs)
                myCntPatient.imgHeart.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.RED_HEART_0.ToString()];
            else
                imgHeart.Source = null;
        }

        /// <summary>
        /// The value drives the lead-fail image: true shows LEAD_FAIL and false clears it.
        /// </summary>
        public void Saturation(bool value)
        {
            if (value)
                myCntPatient.imgLeadFail.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.LEAD_FAIL.ToString()];
            else
                imgLeadFail.Source = null;
        }

        /// <summary>
        /// Bands are strict: values above 75 give BATT_4, 51–75 give BATT_3, 26–50 give BATT_2,
        /// 11–25 give BATT_1 and 0–10 give BATT_0. So 75 shows BATT_3, and anything above 100 still
        /// shows BATT_4.
        /// </summary>
        public void BatteryPercentage(ushort Data)
        {
            if (Data > 75)
            {
                myCntPatient.imgBatteryPercentage.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BATT_4.ToString()];
            }
            else if (Data > 50)
            {
                myCntPatient.imgBatteryPercentage.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BATT_3.ToString()];
            }
            else if (Data > 25)
            {
                myCntPatient.imgBatteryPercentage.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BATT_2.ToString()];
            }
            else if (Data > 10)
            {
                myCntPatient.imgBatteryPercentage.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BATT_1.ToString()];
            }
            else
                myCntPatient.imgBatteryPercentage.Source = (ImageSource)SettingsCore.DContentRes[Enumeration.IMAGELIST.BATT_0.ToString()];
        }


    }
}
