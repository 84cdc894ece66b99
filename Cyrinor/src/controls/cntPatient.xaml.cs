using static Cyrinor.Enumeration;
using Cyrinor.views;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntPatient.xaml
    /// </summary>
    public partial class cntPatient : UserControl
    {
        /// <summary>
        /// Static field: the last cntPatient built owns the shared view model used by the status
        /// strip.
        /// </summary>
        public static PagePatientView myPagePatientView;
        /// <summary>
        /// costruttore del controllo paziente
        /// </summary>
        public cntPatient()
        {
            InitializeComponent();
            myPagePatientView = new PagePatientView(this);
            this.DataContext = myPagePatientView;
        }

        /// <summary>
        /// Writes the label directly instead of going through the view model, so this must run on
        /// the UI thread.
        /// </summary>
        public void HeartRate(int heartRate)
        {            
           // The value is shown as given, with no range check; zero or negative numbers appear as
           // they are.
           lblHeart.Content = heartRate.ToString();
        }
        
        /// <summary>
        /// imposta l'esame appena effettuato
        /// </summary>
        public Cyrinor.database.Exam Exam { set { myPagePatientView.Exam = value; } }

        /// <summary>
        /// Level and text are passed on unchanged to the view model, which decides how the message
        /// strip shows them.
        /// </summary>
        public void SetMessage(LOG_LEVEL eLog, string sLog) { myPagePatientView.SetMessage(eLog, sLog); }
      
        /// <summary>
        /// gestisce lo stato del suono
        /// </summary>
        /// <param name="sound">true: suono acceso</param>
        public void Sound(bool sound) { myPagePatientView.Sound(sound); }
       
        /// <summary>
        /// gestisce lo stato degli allarmi
        /// </summary>
        /// <param name="alarm">true: allarmi acceso</param>
        public void Alarms(bool alarm) { myPagePatientView.Alarms(alarm); }
        
        /// <summary>
        /// gestisce lo stato della connessione bluetooth
        /// </summary>
        /// <param name="BlueTooth">true: bluetooth connesso</param>
        /// <param name="isUSB">true: USB connesso</param>
        /// <param name="crypted">true: criptaggio abilitato</param>
        public void BlueTooth(bool BlueTooth,bool isUSB,bool? crypted) { myPagePatientView.BlueTooth(BlueTooth, isUSB, crypted); }
      
        /// <summary>
        /// gestisce il messaggio PrintCounter
        /// </summary>
        /// <param name="counter">numero di stampe da effettuare</param>
        public void PrintCounter(short counter) { myPagePatientView.PrintCounter(counter); }
       
        /// <summary>
        /// gestisce il contatore di trasmissioni WIFI
        /// </summary>
        public short LinkCounter { get { return myPagePatientView.LinkCounter; } set { myPagePatientView.LinkCounter = value; } }

        /// <summary>
        /// gestisce l'evento MouseDown sull'immagine del paziente
        /// </summary>
        private void imgPatient_MouseDown(object sender, MouseButtonEventArgs e) { myPagePatientView.Patient_MouseDown(sender, e); }
   
        /// <summary>
        /// gestisce l'evento MouseDown sulla lebel del paziente
        /// </summary>
        private void lblPatient_MouseDown(object sender, MouseButtonEventArgs e) { myPagePatientView.Patient_MouseDown(sender, e); }

        /// <summary>
        /// gestisce l'evento MouseDown sull'immagine dell'audio
        /// </summary>
        private void imgSound_MouseDown(object sender, MouseButtonEventArgs e) { myPagePatientView.Sound_MouseDown(sender, e); }

        /// <summary>
        /// Hands the reset of the status strip to the view model; nothing is cleared in the control
        /// itself.
        /// </summary>
        public void Initialization() { myPagePatientView.Initialization(); }

        /// <summary>
        /// gestisce l'evento MouseDown sull'immagine degli allarmi
        /// </summary>
        private void imgAlarm_MouseDown(object sender, MouseButtonEventArgs e) { myPagePatientView.Alarm_MouseDown(sender, e); }
     }
}
