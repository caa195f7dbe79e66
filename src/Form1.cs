/*
 * Lists the DICOM Structured Report files found in a folder beside the program and renders the
 * selected one as HTML in the embedded browser. GenerateWorkList scans that folder, keeps files
 * whose Modality is SR and binds them to the grid with a hidden path column. The constructor and
 * grid clicks pass that path to ClickToShowReport. ClickToShowReport copies chosen patient and
 * study fields into HTML fragments held in fields and hands each sequence to LoadDataSet, which
 * recursively appends coded meanings, values and graphics to htmlValue. GetName and Value read
 * whatever element _elem points to, so every loop sets _elem before using them, and the shared
 * fields must be cleared before each new report.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;
using Dicom;
using Dicom.Data;

namespace SRReport
{
    public partial class Form1 : Form
    {
        int count = 0;
        /// <summary>
        /// Controls the report title: a Code Meaning is captured only while this is zero, and it is
        /// incremented on capture, so later matches are ignored until the click handler resets it
        /// for the next report.
        /// </summary>
        int codemeaning = 0;
        /// <summary>
        /// Element being examined right now; GetName and Value both read it, so each loop assigns
        /// it first, and after LoadDataSet returns it holds the last element that walk visited.
        /// </summary>
        DcmItem _elem;

        /// <summary>
        /// Report body: LoadDataSet appends to it and the report builders then place it after the
        /// header, so it must be empty before a new report or the previous body would be repeated
        /// beneath the new one.
        /// </summary>
        private string htmlValue = string.Empty;
        /// <summary>
        /// Title heading, taken from the first Code Meaning captured after a sequence item is
        /// walked.
        /// </summary>
        private string conceptNameCodeSequence = string.Empty;
        /// <summary>
        /// This field and the ones below hold ready HTML fragments, mostly a bold label made from
        /// the tag's dictionary name followed by the HTML-encoded value; each stays empty when its
        /// tag is absent or its date fails to parse.
        /// </summary>
        private string contentDate = string.Empty;
        private string contentTime = string.Empty;
        private string institutionName = string.Empty;
        private string patientName = string.Empty;
        private string patientID = string.Empty;
        private string birthDate = string.Empty;
        private string sex = string.Empty;
        private string studyDate = string.Empty;
        private string accno = string.Empty;
        private string studyID = string.Empty;
        private string refPhysician= string.Empty;
        private string compFlag = string.Empty;
        private string veriFlag = string.Empty;
        /// <summary>
        /// สร้าง constructor สำหรับเริ่มมต้นโปรแกรมอ่าน SR
        /// </summary>
        public Form1()
        {
            // Must run first so the grid and browser exist before GenerateWorkList binds data to
            // the grid.
            InitializeComponent();
            GenerateWorkList(); // ดึงขอ้มูล WorkList มาแสัดง
            // The body starts empty so the first report does not inherit any text.
            this.htmlValue = string.Empty;
            
            // Condiition ตรวจสอบว่า datagridview มีจำนวนข้อมูลมากกว่า 0 หรือไม่ หรือ แถมว่า ให้เริ่มต้นเปิดแสดงผล Structure report
            if (this.dataGridView1.Rows.Count > 0)
            {
                // Cell 5 is the hidden PATH column; the list was sorted by Study Date descending,
                // so row 0 is the newest dated study and opens automatically.
                ClickToShowReport(this.dataGridView1.Rows[0].Cells[5].Value.ToString());
            }
            else// แสดงผลหน้าจอ กรณีที่ไม่พบ ไฟล์ 
            {
                // Also reached when the folder listing failed, because GenerateWorkList only logs
                // its exceptions and leaves the grid empty.
                MessageBox.Show("ไม่แฟ้มข้อมูล Structure report!", "ไม่พบข้อมูล");
            }
        }

        public string GetName
        {
            get
            {
                // Dictionary name of the current element's tag, such as Patient ID; the report
                // code matches on these names rather than on tag numbers.
                return this._elem.Tag.Entry.Name;
            }
        }

        public string Value
        {
            // Returns display text for the current element, usually with two leading spaces, which
            // callers remove with Trim.
            get
            {
                // A sequence has no value of its own; its contents are reached by walking
                // SequenceItems instead.
                if (_elem is DcmItemSequence)
                {
                    return "";
                }
                if (_elem is DcmFragmentSequence)
                {
                    DcmFragmentSequence fseq = _elem as DcmFragmentSequence;
                    // Encapsulated data is summarised by fragment count, so three fragments give
                    // "(binary data)  [3 fragments]" after trimming.
                    return String.Format("  (binary data)  [{0} fragments]", fseq.Fragments.Count);
                }
                if (_elem is DcmUniqueIdentifier)
                {
                    DcmUniqueIdentifier duid = _elem as DcmUniqueIdentifier;
                    // An empty UID element returns an empty string without calling GetUID.
                    if (duid.Length > 0)
                    {
                        DicomUID uid = duid.GetUID();
                        string value = uid.UID;
                        // A UID the library recognises gets its description appended in
                        // parentheses; an unrecognised one is shown bare.
                        if (uid.Type != DicomUidType.Unknown)
                            value += String.Format(" ({0})", uid.Description);
                        return "  " + value;
                    }
                    return string.Empty;
                }

                // Every other item is handled as a plain element, with its VR choosing between a
                // placeholder and the value string.
                DcmElement e = _elem as DcmElement;
                // OB and OW hold raw bytes, so only a placeholder is shown.
                if (e.VR == DicomVR.OB || e.VR == DicomVR.OW)
                {
                    return "  (binary data)";
                }

                string v = e.GetValueString();
                if (v.Length >= 200)
                {
                    v = v.Substring(0, v.Length - 1);
                    v = (v != null) ? v : "";
                }
                // Callers trim this, so the leading spaces never reach the report.
                return "  " + v;
            }
        }
        /// <summary>
        /// ฟังก์ชั่น GenerateWorkList สำหรับการสร้างหน้าจอ Data Grid ให้มี 6 คอลัมม์ HN, Name ,Procedure Name, Study Date and Time , Modality and Path of file
        /// </summary>
        private void GenerateWorkList()
        {
            // One loader is reused; each Load replaces the dataset it exposes, so every GetString
            // reads the file loaded most recently.
            DicomFileFormat df = new DicomFileFormat();
            try
            {

                // Study Date is typed DateTime so the grid sorts it chronologically; PATH carries
                // each file location for later clicks.
                DataTable dTable = new DataTable();
                dTable.Columns.Add("HN");
                dTable.Columns.Add("Patient Name");
                dTable.Columns.Add("Procedure Name");
                dTable.Columns.Add("Study Date", typeof(DateTime));
                dTable.Columns.Add("Modality");
                dTable.Columns.Add("PATH");
                string patiendID = string.Empty;
                string patientName = string.Empty;
                string examName = string.Empty;
                string stDate = string.Empty;
                string modality = string.Empty;
                string filePath = string.Empty;

                // The data folder is found by replacing every "SR-Viewer" in the start-up path
                // with "DICOMOBJ", so both folders must sit side by side under those names.
                string pathImage = Application.StartupPath;
                pathImage = pathImage.Replace("SR-Viewer", "DICOMOBJ");

                // Any exception here or in the loop, such as a missing folder, jumps to the catch,
                // so the grid never gets a data source.
                string[] _files = Directory.GetFiles(pathImage, "*.*");
                // Sorting by name without case makes index i - 1 the neighbouring file in name
                // order, which the date and time comparison below depends on.
                Array.Sort(_files, StringComparer.OrdinalIgnoreCase);

                if (_files.Length >= 1)
                {
                    
                    for (int i = 0; i < _files.Length; i++)
                    {
                        

                        // Every file is loaded to read its Modality, so files of other modalities
                        // are opened too.
                        df.Load(_files[i].ToString().Trim(), DicomReadOptions.Default);
                        modality = df.Dataset.GetString(DicomTags.Modality, "");
                        
                        // Only a trimmed Modality of exactly SR produces a row.
                        if (modality.Trim() == "SR")
                        {
                            // ID, name, study date and path always come from the SR file itself,
                            // before any neighbour is loaded.
                            patiendID = df.Dataset.GetString(DicomTags.PatientID, "");
                            patientName = df.Dataset.GetString(DicomTags.PatientsName, "");
                            stDate = df.Dataset.GetString(DicomTags.StudyDate, "");
                            filePath = _files[i].ToString().Trim();
                            // After the first file, the previous file in name order is compared by
                            // study date and time; when both match, that neighbour is reloaded, so
                            // the procedure name and modality below are read from it instead.
                            if (i > 0)
                            {
                                df.Load(_files[i - 1].ToString().Trim(), DicomReadOptions.Default);
                                string mmDate = df.Dataset.GetString(DicomTags.StudyDate, "");
                                string mmTime = df.Dataset.GetString(DicomTags.StudyTime, "");

                                // ใช้ df.load โหลดไฟล์ DICOM ไฟล์ปัจจุบัน
                                df.Load(_files[i].ToString().Trim(), DicomReadOptions.Default);
                                string tsDate = df.Dataset.GetString(DicomTags.StudyDate, "");
                                string tsTime = df.Dataset.GetString(DicomTags.StudyTime, "");
                                // Both must match exactly; absent tags read as empty strings, so
                                // two files lacking both tags also count as matching.
                                if (mmDate == tsDate && mmTime == tsTime)
                                {
                                    df.Load(_files[i - 1].ToString().Trim(), DicomReadOptions.Default);
                                }
                            }
                            else
                            {
                               // ใช้ df.load โหลดไฟล์ DICOM ไฟล์่ที่ index ที่ 0
                                df.Load(_files[i].ToString().Trim(), DicomReadOptions.Default);
                            }

                            // ตรวจสอบ attribute ของ examName 
                            examName = df.Dataset.GetString(DicomTags.AcquisitionDeviceProcessingDescription, "");
                            // เปลี่ยน attribute ของ examName หาก examName มีค่าเป็น null หรือ mpty ,ไม่มีการระบุค่า หรือ atribute ค่าตัวอักษรน้อยกว่า 1
                            if (examName == null || examName == string.Empty || examName.Length<1)
                            {
                                // Body Part Examined is used when no processing description was
                                // read from the loaded file.
                                examName = df.Dataset.GetString(DicomTags.BodyPartExamined, "");
                            }
                            // เพิ่ม DateTime.TryParseExact ตัวแปร stDate : yyyyMMdd -->  DateTime (แสดงผลเป็น dd/MM/yyyy)
                            modality = df.Dataset.GetString(DicomTags.Modality, "");
                            // A missing or unparseable study date becomes DBNull, which the
                            // DateTime column accepts as a blank cell.
                            object conDate = DBNull.Value;
                            if (DateTime.TryParseExact(stDate, "yyyyMMdd", null, DateTimeStyles.None, out DateTime date))
                            {
                                conDate = date;
                            }
                            // สำหรับการเพิ่มรายการ HN the patient name the procedure Name the Study date and Time  the modality of file และ the path of file
                            object[] lData = { patiendID, patientName, examName, conDate, modality, filePath };
                            // The array order must match the six columns added above.
                            dTable.Rows.Add(lData);
                        }
                    }
                    // กำหนด gridview ให้แสดงค่า Datatable  ที่ทำการเพิ่มเข้าไป  ที่ 6 คอลัมน์ HN, Name , Procedure Name, Study Date and Time , Modality and Path of file ในการแสดงผล Structure report
                    dataGridView1.DataSource = dTable;
                    // กำหนดให้ฟิลด์่ คอลัมน์ PATH ให้ถูกซ่อนค่าในค่าการตั้งชื่อ attribute ในการแสดงผล  Study date
                    dataGridView1.Columns["PATH"].Visible = false;
                    // ปุ่มการให้ฟิลด์เรียงลำดับ กำหนดให้ เป็น แบบแสดงผลจากมากไปน้อย ตาม ฟิลด์ Study date
                    dataGridView1.Sort(dataGridView1.Columns[3], ListSortDirection.Descending);
                    // Applies to every column, but only the DateTime values of Study Date are
                    // affected by the date format.
                    dataGridView1.DefaultCellStyle.Format = "dd/MM/yyyy";
                    // Set Size of Column in DataGrid 
                    dataGridView1.Columns[0].Width = 150;// Max Width 150
                    dataGridView1.Columns[1].Width = 200;// Max Width 200
                    dataGridView1.Columns[2].Width = 200;// Max Width 200
                    dataGridView1.Columns[3].Width = 150;// Max Width 150
                    dataGridView1.Columns[4].Width = 250;// Max Width 250
                }
            }

            catch (System.Exception ex)
            {
                // Failures are only written to the console; the constructor's empty-list message
                // is the only sign the user sees.
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// ฟังก์ชั่น ClickToShowReport สำหรับ แสดงผล SR report โดยการ คลิกเม้าเลือกรายการ 
        /// </summary>
        /// <param name="path"></param>
        private void ClickToShowReport(string path)
        {
            // Loads the file and fills the shared fields without clearing them first, so callers
            // reset them; the HTML is then built as title, institution, patient block, exam block
            // and status block, with the body gathered in htmlValue appended last.
            DicomFileFormat df = new DicomFileFormat();
            try
            {   // ถ้าจำนวนอักขระใน path มากกว่า 1 ท่ากับ ว่ามีการดึงไฟล์ sr image 
                // An empty path shows a message instead of attempting a load.
                if (path.Length >= 1)
                {
                    // โหลด dicom file ที่พบจาก path ที่ดึงมาได้
                    df.Load(path, DicomReadOptions.Default);
                    // วนรอบอ่านค่าเอกลักษณ์ DICOM ไฟล์
                    foreach (DcmItem item in df.Dataset.Elements)
                    {
                        // _elem must point at this item before GetName and Value are read.
                        _elem = item;
                        // นำค่าเอกลักษณ์ DICOM ไฟล์ เช็คชื่อว่า แต่ละ  attribute ต่าง ๆ ถ้ามี attribute ที่ต้องการแสดง ให้เพิ่ม  string htmlvalue
                        // PatientsName
                        if (GetName.Trim() == "Patient's Name")
                        {
                            // Only top-level elements are matched by name here; values inside
                            // sequences are handled by LoadDataSet.
                            patientName = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // PatientID
                        else if (GetName.Trim() == "Patient ID")
                        {
                            patientID = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // Patient's Birth Date
                        else if (GetName.Trim() == "Patient's Birth Date")
                        {
                            // The birth date is set only when the value parses as eight digits of
                            // year, month and day; otherwise the field keeps its previous content,
                            // empty after a reset.
                            if (DateTime.TryParseExact(Value.Trim(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime conDate))
                            {
                                birthDate = "<b>" + GetName + " : </b>" + conDate.ToString("dd/MM/yyyy");
                            }
                        }
                        // Patient's Sex
                        else if (GetName.Trim() == "Patient's Sex")
                        {
                            sex = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // Study Date
                        else if (GetName.Trim() == "Study Date")
                        {
                            if (DateTime.TryParseExact(Value.Trim(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime conDate))
                            {
                                studyDate = "<b>" + GetName + " : </b>" + conDate.ToString("dd/MM/yyyy");
                            }
                        }
                        //Accession Number
                        else if (GetName.Trim() == "Accession Number")
                        {
                            accno = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // Study ID
                        else if (GetName.Trim() == "Study ID")
                        {
                            studyID = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        //Referring Physician's Name
                        else if (GetName.Trim() == "Referring Physician's Name")
                        {
                            refPhysician = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // Completion Flag
                        else if (GetName.Trim() == "Completion Flag")
                        {
                            compFlag = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // Verification Flag
                        else if (GetName.Trim() == "Verification Flag")
                        {
                            veriFlag = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        // Content Date
                        else if (GetName.Trim() == "Content Date")
                        {
                            if (DateTime.TryParseExact(Value.Trim(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime conDate))
                            {
                                // Content date and time are kept without a label.
                                contentDate = "<b>" + conDate.ToString("dd/MM/yyyy")+"</b>";
                            }
                        }
                        // Content Time
                        else if (GetName.Trim() == "Content Time")
                        {
                            contentTime = "<b>" + WebUtility.HtmlEncode(Value.Trim()) + "</b>";
                        }
                        // Institution Name
                        else if (GetName.Trim() == "Institution Name")
                        {
                            // Institution name carries no label because it becomes the second
                            // heading.
                            institutionName = WebUtility.HtmlEncode(Value.Trim());
                        }
                        // เช็คว่าเอกลักษณ์ item คือ DcmItemSequence หรือ ไม่ หาก item คือ DcmItemSequence ท่าเท่ากับ true ให้ทำลูปการ อ่าน Item Sequence ใน DICOM ไฟล์ 
                        if (item is DcmItemSequence)
                        {
                            // กำหนดให้ตัวแปร item -type conver-> sequence item
                            DcmItemSequence sq  = item as DcmItemSequence;
                            // วนรอบการอ่าน sequence item
                            foreach (DcmItemSequenceItem sItem in sq.SequenceItems)
                            {
                                    // วนรอบการชื่ออ่าน Dicom Data Set
                                    DcmDataset sds  = sItem.Dataset;
                                    // เรียกใช้ function LoadDataSet สำหรับ  ปริ้นค่าเอกลักษณ์ Dcitem ใน DICOM ไฟล์
                                    LoadDataSet(sds, 1);
                                // เช็คว่า จากเอกลักษณ์  dcitem ใน DICOM ไฟล์ นั้น มี attribute Code meaning หรือ ไม่
                                    if (GetName.Trim() == "Code Meaning" && codemeaning == 0)
                                    {
                                        // LoadDataSet leaves _elem at the last element it visited,
                                        // so a title is captured here only when that last element
                                        // is a Code Meaning; the counter keeps the first such
                                        // capture.
                                        conceptNameCodeSequence = WebUtility.HtmlEncode(Value.Trim());
                                        codemeaning++;
                                    }
                                }
                        }
                    }
                    // แสดงผล  Struncture report script ของข้อมูลผู้ป่วย ข้อมูลผู้ถูกตรวจ 
                    htmlValues.DocumentText = htmlValue = "<h1><font color='blue'>" + conceptNameCodeSequence + "</font></h1>" +
                                 "<br><h2><font color='blue'>" + institutionName + "</font></h2>" +
                                 "<br><br><u><h3><font color='blue'>Patient Information</font></h3></u><br>" + patientName +
                                 "<br>" + patientID +
                                 "<br>" + birthDate +
                                 "<br>" + sex +
                                 "<br><br><br><u><h3><font color='blue'>Exam Information</font></h3></u><br>" + studyDate +
                                 "<br>" + studyID +
                                 "<br>" + accno +
                                 "<br><u><h3><font color='blue'>Report Staus</font></h3></u><br>" + compFlag +
                                 "<br>" + veriFlag +
                                 "<br><u><h3><font color='blue'>Report</font></h3></u><br>" + htmlValue;

                }
                else
                {
                    MessageBox.Show("Couldn't find any dicom file");
                }
            }
            catch (System.Exception ex)
            {
                // The full exception text is shown, and since DocumentText is assigned last, the
                // browser keeps its previous content.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// สร้าง function สำหรับ  การ record file DICOM SR ล่าสุด ใน Datagridview
        /// </summary>
        private void ShowSRReport()
        {
            // Builds the same report for the last entry of the directory listing, with content
            // date and time and the referring physician added to the header.
            DicomFileFormat df = new DicomFileFormat();
            try
            {
                // ตัวแปร pathImage สำหรับ ใช้เก็บ folder path
                string pathImage = Application.StartupPath;
                // replace หา folder ที่ชื่อว่า SR-Viewer เพี่อให้่ทำการเปิดแสดงผลล่าสุด ไฟล์ DICOM SR ใน folder DICOMOBJ  เนื่ด DICOM บางไฟล์ไม่สามารถ download ออกมาได้ได้
                pathImage = pathImage.Replace("SR-Viewer", "DICOMOBJ");
                // This listing is neither sorted nor filtered by Modality, so the file opened is
                // whatever GetFiles returns last.
                string[] _files = Directory.GetFiles(pathImage, "*.*");
                // ตรวจสอบ ตัวแปร _files มีค่าอักขระมากกว่า หรือ เท่ากับ 1 เดินลู๊ปอ่าน  DICOM ล่าสุด
                if (_files.Length >= 1)
                {
                    // เปิดไฟล์ DICOM ล่าสุด
                    df.Load(_files[_files.Length - 1].ToString(), DicomReadOptions.Default);
                    // เดินลู๊ปอ่าน Element IDที่จะแสดงข้อมูล
                    foreach (DcmItem item in df.Dataset.Elements)
                    {
                        // _elem must be set before GetName and Value are read.
                        _elem = item;
                        // setting htmlValue ให้แสดงผล  attribute ไหนบ้าง
                        if (GetName.Trim() == "Patient's Name")// Patient Name
                        {
                            patientName = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Patient ID")// Patient ID
                        {
                            patientID = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Patient's Birth Date")// Patient Birt day
                        {
                            if (DateTime.TryParseExact(Value.Trim(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime conDate))
                            {
                                birthDate = "<b>" + GetName + " : </b>" + conDate.ToString("dd/MM/yyyy");
                            }
                        }
                        else if (GetName.Trim() == "Patient's Sex")// Payient Sex
                        {
                            sex = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Study Date")// Study Date
                        {
                            if (DateTime.TryParseExact(Value.Trim(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime conDate))
                            {
                                studyDate = "<b>" + GetName + " : </b>" + conDate.ToString("dd/MM/yyyy");
                            }
                        }
                        else if (GetName.Trim() == "Accession Number")//Accession Number
                        {
                            accno = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Study ID")// Study ID
                        {
                            studyID = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Referring Physician's Name")// Refering physician
                        {
                            refPhysician = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Completion Flag")// Completion Flag
                        {
                            compFlag = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Verification Flag")// Verification Flag
                        {
                            veriFlag = "<b>" + GetName + " : </b>" + WebUtility.HtmlEncode(Value.Trim());
                        }
                        else if (GetName.Trim() == "Content Date")// Content Date
                        {
                            if (DateTime.TryParseExact(Value.Trim(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime conDate))
                            {
                                contentDate = "<b>" + conDate.ToString("dd/MM/yyyy")+"</b>";
                            }
                        }
                        else if (GetName.Trim() == "Content Time")// Content Time
                        {
                            contentTime = "<b>" + WebUtility.HtmlEncode(Value.Trim()) + "</b>";
                        }
                        else if (GetName.Trim() == "Institution Name")// Institution Name
                        {
                            // Institution name is kept unlabelled because it becomes the second
                            // heading.
                            institutionName = WebUtility.HtmlEncode(Value.Trim());
                        }
                        // ถ้า item คือ item sequence
                        if (item is DcmItemSequence)
                        {
                            // ให้เปลี่ยนรูปเป็นแบบ item sequence
                            DcmItemSequence sq  = item as DcmItemSequence;
                            // อ่านค่า item sequence
                            foreach (DcmItemSequenceItem sItem in sq.SequenceItems)
                            {
                                // อ่านค่า dcm dataset
                                DcmDataset sds  = sItem.Dataset;
                                // เรียก load dataset
                                LoadDataSet(sds, 1);
                                // ตรวจสอบ code meaning อ่าน SR ค่าแรก "Code meaning" ก่อน
                                if (GetName.Trim() == "Code Meaning" && codemeaning == 0)
                                {
                                    // Same title capture as in ClickToShowReport: only a Code
                                    // Meaning left in _elem by the recursive walk, and only the
                                    // first.
                                    conceptNameCodeSequence = WebUtility.HtmlEncode(Value.Trim());
                                    codemeaning++;
                                }
                            }
                        }
                    }
                    // setting struncture report
                    htmlValues.DocumentText = htmlValue = "<h1><font color='blue'>" + conceptNameCodeSequence + "</font></h1>" +
                                 "<br><h2><font color='blue'>" + institutionName + "</font></h2>" +
                                 "<br>" + contentDate + ", " + contentTime +
                                 "<br><u><h3><font color='blue'>Patient Information</font></h3></u><br>" + patientName +
                                 "<br>"+ patientID +
                                 "<br>"+birthDate +
                                 "<br>"+ sex + 
                                 "<br><br><br><u><h3><font color='blue'>Exam Information</font></h3></u><br>"+ studyDate + 
                                 "<br>"+ studyID +
                                 "<br>"+ accno +
                                 "<br>"+ refPhysician + 
                                 "<br><u><h3><font color='blue'>Report Staus</font></h3></u><br>" + compFlag+ 
                                 "<br>" + veriFlag + 
                                 "<br><u><h3><font color='blue'>Report</font></h3></u><br>" + htmlValue;

                }
                else
                {
                    MessageBox.Show("Couldn't find any dicom file");
                }
            }
            catch (System.Exception ex)
            {
                // Errors are shown in full; the browser keeps its previous content.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Appends one dataset to htmlValue, indented by tab; each level adds ten non-breaking
        /// spaces, so tab 2 prefixes twenty and tab 3 thirty.
        /// </summary>
        private void LoadDataSet(DcmDataset ds, int tab)
        {
            string cTab = "";
            for (int i = 0; i < tab; i++)
            {
                cTab += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
            }

            // Each element is tested against every name below, and a sequence element additionally
            // recurses one level deeper.
            foreach (DcmItem item in ds.Elements)
            {
                _elem = item;

                // Code Meaning is compared after trimming; the other names are compared exactly.
                if (GetName.Trim() == "Code Meaning")
                {
                    // A "Findings" label starts on a new line.
                    if (Value.Trim() == "Findings")
                    {
                        htmlValue += "<br>";
                    }
                    htmlValue += cTab + "<b>" + WebUtility.HtmlEncode(Value.Trim()) + "</b>";
                }
                if (GetName=="Numeric Value")
                {
                    // Numeric and date values follow their label on the same line, encoded and
                    // indented.
                    htmlValue = htmlValue + cTab + WebUtility.HtmlEncode(Value.Trim());
                }
                if (GetName == "Text Value")
                {
                    // Font colour attributes written as white are switched to black before the
                    // text value is appended.
                    htmlValue = htmlValue + cTab + Value.Trim().Replace("color='white'","color='black'") ;
                }
                if (GetName == "Date")
                {
                    htmlValue = htmlValue + cTab + WebUtility.HtmlEncode(Value.Trim());
                }
                if (GetName == "Graphic Data")
                {
                    // Graphic data and graphic type are written with their tag name as the label.
                    htmlValue += cTab + GetName.Trim() + " " + WebUtility.HtmlEncode(Value.Trim());
                }
                if (GetName == "Graphic Type")
                {
                    htmlValue += cTab + GetName.Trim() + " " + WebUtility.HtmlEncode(Value.Trim());
                }
                if (item is DcmItemSequence)
                {
                    DcmItemSequence sq = item as DcmItemSequence;
                    foreach (DcmItemSequenceItem sItem in sq.SequenceItems)
                    {
                        DcmDataset sds = sItem.Dataset;
                        // Each item of a nested sequence is rendered one level deeper before a
                        // break closes the sequence.
                        LoadDataSet(sds, tab + 1);
                    }
                    htmlValue += "<br>";
                    count = 1;
                }
            }
            count = 0;
            // Every dataset ends with a line break, so each content item lands on its own line.
            htmlValue += "<br>";
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the column header row, so header clicks do nothing.
            if (e.RowIndex >= 0)
            {

                // Every shared field is cleared so values from the previous report do not remain
                // when the new file lacks a tag.
                this.htmlValue = string.Empty;
                this.codemeaning = 0;
                this.conceptNameCodeSequence = this.institutionName = this.patientName = this.patientID = this.birthDate = this.sex = string.Empty;
                this.studyDate = this.studyID = this.accno = this.refPhysician = this.compFlag = this.veriFlag = this.contentDate = this.contentTime = string.Empty;
                // Cell 5 is the hidden PATH column added by GenerateWorkList.
                ClickToShowReport(this.dataGridView1.Rows[e.RowIndex].Cells[5].Value.ToString());
            }

        }
    }
}
