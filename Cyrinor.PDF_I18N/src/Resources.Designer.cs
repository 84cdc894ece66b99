namespace Cyrinor.PDF_I18N {
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder.
    // mediante uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str o ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Cyrinor.PDF_I18N.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread attuale per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ACCESSION.
        /// </summary>
        public static string accession {
            get {
                return ResourceManager.GetString("accession", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No age unit specified.
        /// </summary>
        public static string ageunitnotspecified {
            get {
                return ResourceManager.GetString("ageunitnotspecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Anamnesi.
        /// </summary>
        public static string Anamnesi {
            get {
                return ResourceManager.GetString("Anamnesi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a AXIS.
        /// </summary>
        public static string axis {
            get {
                return ResourceManager.GetString("axis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a BP.
        /// </summary>
        public static string bp {
            get {
                return ResourceManager.GetString("bp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a BPM.
        /// </summary>
        public static string bpm {
            get {
                return ResourceManager.GetString("bpm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a cm.
        /// </summary>
        public static string cm {
            get {
                return ResourceManager.GetString("cm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Confirmed by {0} at {1}.
        /// </summary>
        public static string confirmedby {
            get {
                return ResourceManager.GetString("confirmedby", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a day(s).
        /// </summary>
        public static string days {
            get {
                return ResourceManager.GetString("days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Demo.
        /// </summary>
        public static string Demo {
            get {
                return ResourceManager.GetString("Demo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Department.
        /// </summary>
        public static string department {
            get {
                return ResourceManager.GetString("department", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Diagnostic question.
        /// </summary>
        public static string DiagnosticQuestion {
            get {
                return ResourceManager.GetString("DiagnosticQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a DRUGS.
        /// </summary>
        public static string drugs {
            get {
                return ResourceManager.GetString("drugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Female.
        /// </summary>
        public static string female {
            get {
                return ResourceManager.GetString("female", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a First name.
        /// </summary>
        public static string firstname {
            get {
                return ResourceManager.GetString("firstname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a gr.
        /// </summary>
        public static string gr {
            get {
                return ResourceManager.GetString("gr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Height.
        /// </summary>
        public static string height {
            get {
                return ResourceManager.GetString("height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No height unit specified.
        /// </summary>
        public static string heightunitnotspecified {
            get {
                return ResourceManager.GetString("heightunitnotspecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Herz.
        /// </summary>
        public static string Herz {
            get {
                return ResourceManager.GetString("Herz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a hour(s).
        /// </summary>
        public static string hours {
            get {
                return ResourceManager.GetString("hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a HR.
        /// </summary>
        public static string hr {
            get {
                return ResourceManager.GetString("hr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ID.
        /// </summary>
        public static string id {
            get {
                return ResourceManager.GetString("id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a in.
        /// </summary>
        public static string inch {
            get {
                return ResourceManager.GetString("inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Intr. deflection.
        /// </summary>
        public static string IntrDeflection {
            get {
                return ResourceManager.GetString("IntrDeflection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a J_AMPL.POS.
        /// </summary>
        public static string Jpointamplitude {
            get {
                return ResourceManager.GetString("Jpointamplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a kg.
        /// </summary>
        public static string kg {
            get {
                return ResourceManager.GetString("kg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Last name.
        /// </summary>
        public static string lastname {
            get {
                return ResourceManager.GetString("lastname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Male.
        /// </summary>
        public static string male {
            get {
                return ResourceManager.GetString("male", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Manual changes to program results are stored without reprogramming the ECG. The modified ECG may differ from the one obtained by the automatic program. The automatic settings can be restored with a program.
        /// </summary>
        public static string ManualEditWarning {
            get {
                return ResourceManager.GetString("ManualEditWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mm.
        /// </summary>
        public static string mm {
            get {
                return ResourceManager.GetString("mm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mm/mV.
        /// </summary>
        public static string mm_mV {
            get {
                return ResourceManager.GetString("mm_mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mm/sec.
        /// </summary>
        public static string mm_sec {
            get {
                return ResourceManager.GetString("mm_sec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mmHg.
        /// </summary>
        public static string mmHg {
            get {
                return ResourceManager.GetString("mmHg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a month(s).
        /// </summary>
        public static string months {
            get {
                return ResourceManager.GetString("months", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ms.
        /// </summary>
        public static string ms {
            get {
                return ResourceManager.GetString("ms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mV.
        /// </summary>
        public static string mV {
            get {
                return ResourceManager.GetString("mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ECG has not been confirmed yet.
        /// </summary>
        public static string notconfirmed {
            get {
                return ResourceManager.GetString("notconfirmed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Notes.
        /// </summary>
        public static string notes {
            get {
                return ResourceManager.GetString("notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Not used.
        /// </summary>
        public static string NotUsed {
            get {
                return ResourceManager.GetString("NotUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Not Used.
        /// </summary>
        public static string NotUsed1 {
            get {
                return ResourceManager.GetString("NotUsed1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Not used.
        /// </summary>
        public static string NotUsed2 {
            get {
                return ResourceManager.GetString("NotUsed2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a NOT USED.
        /// </summary>
        public static string NotUsed3 {
            get {
                return ResourceManager.GetString("NotUsed3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Off.
        /// </summary>
        public static string off {
            get {
                return ResourceManager.GetString("off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a oz.
        /// </summary>
        public static string oz {
            get {
                return ResourceManager.GetString("oz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Page {0} of {1}.
        /// </summary>
        public static string page {
            get {
                return ResourceManager.GetString("page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Patient data.
        /// </summary>
        public static string PatientData {
            get {
                return ResourceManager.GetString("PatientData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a day(s).
        /// </summary>
        public static string pd {
            get {
                return ResourceManager.GetString("pd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a P duration.
        /// </summary>
        public static string Pduration {
            get {
                return ResourceManager.GetString("Pduration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Phone.
        /// </summary>
        public static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a P- amplitude.
        /// </summary>
        public static string Pminusamplitude {
            get {
                return ResourceManager.GetString("Pminusamplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a P morph.
        /// </summary>
        public static string Pmorph {
            get {
                return ResourceManager.GetString("Pmorph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a P+ amplitude.
        /// </summary>
        public static string Pplusamplitude {
            get {
                return ResourceManager.GetString("Pplusamplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a PR.
        /// </summary>
        public static string pr {
            get {
                return ResourceManager.GetString("pr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a PR interval.
        /// </summary>
        public static string PRinterval {
            get {
                return ResourceManager.GetString("PRinterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Q amplitude.
        /// </summary>
        public static string Qamplitude {
            get {
                return ResourceManager.GetString("Qamplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Q duration.
        /// </summary>
        public static string Qduration {
            get {
                return ResourceManager.GetString("Qduration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a QRS.
        /// </summary>
        public static string qrs {
            get {
                return ResourceManager.GetString("qrs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a QRS interval.
        /// </summary>
        public static string QRSinterval {
            get {
                return ResourceManager.GetString("QRSinterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a \ QTc (F/B).
        /// </summary>
        public static string qt_qtc {
            get {
                return ResourceManager.GetString("qt_qtc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a QTcB.
        /// </summary>
        public static string qtcb {
            get {
                return ResourceManager.GetString("qtcb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a QTcF.
        /// </summary>
        public static string qtcf {
            get {
                return ResourceManager.GetString("qtcf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a QT interval.
        /// </summary>
        public static string QTinterval {
            get {
                return ResourceManager.GetString("QTinterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a R1 amplitude.
        /// </summary>
        public static string R1amplitude {
            get {
                return ResourceManager.GetString("R1amplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a R1 duration.
        /// </summary>
        public static string R1duration {
            get {
                return ResourceManager.GetString("R1duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Black.
        /// </summary>
        public static string race_black {
            get {
                return ResourceManager.GetString("race_black", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Caucasian.
        /// </summary>
        public static string race_caucasian {
            get {
                return ResourceManager.GetString("race_caucasian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Oriental.
        /// </summary>
        public static string race_oriental {
            get {
                return ResourceManager.GetString("race_oriental", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Race unspecified.
        /// </summary>
        public static string race_unspec {
            get {
                return ResourceManager.GetString("race_unspec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a R amplitude.
        /// </summary>
        public static string Ramplitude {
            get {
                return ResourceManager.GetString("Ramplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a R duration.
        /// </summary>
        public static string Rduration {
            get {
                return ResourceManager.GetString("Rduration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a S1 amplitude.
        /// </summary>
        public static string S1amplitude {
            get {
                return ResourceManager.GetString("S1amplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a S1 duration.
        /// </summary>
        public static string S1duration {
            get {
                return ResourceManager.GetString("S1duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a S amplitude.
        /// </summary>
        public static string Samplitude {
            get {
                return ResourceManager.GetString("Samplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a S duration.
        /// </summary>
        public static string Sduration {
            get {
                return ResourceManager.GetString("Sduration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sex not known.
        /// </summary>
        public static string sexnotknow {
            get {
                return ResourceManager.GetString("sexnotknow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sex unspecified.
        /// </summary>
        public static string sexunspecified {
            get {
                return ResourceManager.GetString("sexunspecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sok lyon.
        /// </summary>
        public static string SokLyon {
            get {
                return ResourceManager.GetString("SokLyon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ST amp J+20.
        /// </summary>
        public static string STampJ20 {
            get {
                return ResourceManager.GetString("STampJ20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ST amp J+60.
        /// </summary>
        public static string STampJ60 {
            get {
                return ResourceManager.GetString("STampJ60", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ST amp J+80.
        /// </summary>
        public static string STampJ80 {
            get {
                return ResourceManager.GetString("STampJ80", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a RR +16.
        /// </summary>
        public static string STRR16 {
            get {
                return ResourceManager.GetString("STRR16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a RR +8.
        /// </summary>
        public static string STRR8 {
            get {
                return ResourceManager.GetString("STRR8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a ST slope.
        /// </summary>
        public static string STslope {
            get {
                return ResourceManager.GetString("STslope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SV1 + RV6.
        /// </summary>
        public static string Sv1R56 {
            get {
                return ResourceManager.GetString("Sv1R56", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Technician.
        /// </summary>
        public static string technician {
            get {
                return ResourceManager.GetString("technician", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a T- amplitude.
        /// </summary>
        public static string Tminusamplitude {
            get {
                return ResourceManager.GetString("Tminusamplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a T morph.
        /// </summary>
        public static string Tmorph {
            get {
                return ResourceManager.GetString("Tmorph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a T+ amplitude.
        /// </summary>
        public static string Tplusamplitude {
            get {
                return ResourceManager.GetString("Tplusamplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a week(s).
        /// </summary>
        public static string weeks {
            get {
                return ResourceManager.GetString("weeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Weight.
        /// </summary>
        public static string weight {
            get {
                return ResourceManager.GetString("weight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No weight unit specified.
        /// </summary>
        public static string weightunitnotspecified {
            get {
                return ResourceManager.GetString("weightunitnotspecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a year(s).
        /// </summary>
        public static string years {
            get {
                return ResourceManager.GetString("years", resourceCulture);
            }
        }
    }
}
