namespace CaveExplorer3
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItemDodajPrefiks = new System.Windows.Forms.MenuItem();
            this.menuItemUsunPrefix = new System.Windows.Forms.MenuItem();
            this.menuItemGPSPos = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuItemUstawienia = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.panelPrefix = new System.Windows.Forms.Panel();
            this.buttonPrefixOK = new System.Windows.Forms.Button();
            this.buttonPrefixCancel = new System.Windows.Forms.Button();
            this.labelPrefix = new System.Windows.Forms.Label();
            this.textBoxPrefix = new System.Windows.Forms.TextBox();
            this.labelPodzialka = new System.Windows.Forms.Label();
            this.labelWidok = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttoninfo = new System.Windows.Forms.Button();
            this.buttonAll = new System.Windows.Forms.Button();
            this.buttonZoomMinus = new System.Windows.Forms.Button();
            this.button1ZoomPlus = new System.Windows.Forms.Button();
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.panelXml = new System.Windows.Forms.Panel();
            this.buttonXmlOK = new System.Windows.Forms.Button();
            this.listBoxXml = new System.Windows.Forms.ListBox();
            this.LocalTimeTimer = new System.Windows.Forms.Timer();
            this.Interpreter = new GeoFramework.Gps.Nmea.NmeaInterpreter();
            this.panelGPS = new System.Windows.Forms.Panel();
            this.Dokladnosc = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.labelWysokoscJednostki = new System.Windows.Forms.Label();
            this.textBoxWysokosc = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxSzerokoscSekundy = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxSzerokoscMinuty = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxSzerokoscStopnie = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxDlugoscSekundy = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxDlugoscMinuty = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxDlugoscStopnie = new System.Windows.Forms.TextBox();
            this.labelAltitude = new System.Windows.Forms.Label();
            this.labelLongitude = new System.Windows.Forms.Label();
            this.labelLatitude = new System.Windows.Forms.Label();
            this.labelIloscSatelitowValue = new System.Windows.Forms.Label();
            this.labelIloscSatelitow = new System.Windows.Forms.Label();
            this.labelSource = new System.Windows.Forms.Label();
            this.labelSourceValue = new System.Windows.Forms.Label();
            this.buttonGPSOK = new System.Windows.Forms.Button();
            this.buttonGetFromGPS = new System.Windows.Forms.Button();
            this.buttonGPSReadFromFile = new System.Windows.Forms.Button();
            this.buttonGPSWriteToFile = new System.Windows.Forms.Button();
            this.buttonGPSClose = new System.Windows.Forms.Button();
            this.panelPrefix.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelXml.SuspendLayout();
            this.panelGPS.SuspendLayout();
            this.SuspendLayout();
            // 
            // serialPort1
            // 
            this.serialPort1.ReadTimeout = 1000;
            this.serialPort1.WriteTimeout = 1000;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem4);
            this.mainMenu1.MenuItems.Add(this.menuItem10);
            this.mainMenu1.MenuItems.Add(this.menuItemUstawienia);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.menuItem2);
            this.menuItem1.MenuItems.Add(this.menuItem14);
            this.menuItem1.MenuItems.Add(this.menuItem3);
            this.menuItem1.MenuItems.Add(this.menuItem15);
            this.menuItem1.MenuItems.Add(this.menuItemGPSPos);
            this.menuItem1.MenuItems.Add(this.menuItem16);
            this.menuItem1.MenuItems.Add(this.menuItem13);
            this.menuItem1.Text = "Plik";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Otworz";
            this.menuItem2.Click += new System.EventHandler(this.Otworz_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Text = "Dodaj";
            this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Zapisz";
            this.menuItem3.Click += new System.EventHandler(this.Zapisz_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.MenuItems.Add(this.menuItemDodajPrefiks);
            this.menuItem15.MenuItems.Add(this.menuItemUsunPrefix);
            this.menuItem15.Text = "Prefix";
            // 
            // menuItemDodajPrefiks
            // 
            this.menuItemDodajPrefiks.Text = "Dodaj";
            this.menuItemDodajPrefiks.Click += new System.EventHandler(this.menuItemDodajPrefiks_Click);
            // 
            // menuItemUsunPrefix
            // 
            this.menuItemUsunPrefix.Text = "Usun";
            this.menuItemUsunPrefix.Click += new System.EventHandler(this.menuItemUsunPrefix_Click);
            // 
            // menuItemGPSPos
            // 
            this.menuItemGPSPos.Text = "GPS Position";
            this.menuItemGPSPos.Click += new System.EventHandler(this.menuItemGPS_Click);
            // 
            // menuItem16
            // 
            this.menuItem16.Text = "O programie";
            this.menuItem16.Click += new System.EventHandler(this.menuItem16_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Text = "Quit";
            this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.MenuItems.Add(this.menuItem5);
            this.menuItem4.MenuItems.Add(this.menuItem6);
            this.menuItem4.MenuItems.Add(this.menuItem7);
            this.menuItem4.MenuItems.Add(this.menuItem8);
            this.menuItem4.MenuItems.Add(this.menuItem9);
            this.menuItem4.MenuItems.Add(this.menuItem21);
            this.menuItem4.Text = "Widok";
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "txt";
            this.menuItem5.Click += new System.EventHandler(this.PodgladTxt_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "Plan ";
            this.menuItem6.Click += new System.EventHandler(this.view2d_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "boczny SN";
            this.menuItem7.Click += new System.EventHandler(this.ViewNZ_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "boczny WE";
            this.menuItem8.Click += new System.EventHandler(this.ViewEZ_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Text = "boczny rozwiniety";
            this.menuItem9.Click += new System.EventHandler(this.BocznyRozwiniety_Click);
            // 
            // menuItem21
            // 
            this.menuItem21.Text = "statystyka";
            this.menuItem21.Click += new System.EventHandler(this.menuItem21_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.MenuItems.Add(this.menuItem11);
            this.menuItem10.MenuItems.Add(this.menuItem12);
            this.menuItem10.MenuItems.Add(this.menuItem22);
            this.menuItem10.Text = "Sniper";
            // 
            // menuItem11
            // 
            this.menuItem11.Text = "Pobierz";
            this.menuItem11.Click += new System.EventHandler(this.PobierzDane_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Text = "Wyszukaj";
            this.menuItem12.Click += new System.EventHandler(this.Wyszukaj_Click);
            // 
            // menuItem22
            // 
            this.menuItem22.Text = "Wyslij";
            this.menuItem22.Click += new System.EventHandler(this.menuItem22_Click);
            // 
            // menuItemUstawienia
            // 
            this.menuItemUstawienia.MenuItems.Add(this.menuItem17);
            this.menuItemUstawienia.MenuItems.Add(this.menuItem18);
            this.menuItemUstawienia.Text = "Ustawienia";
            // 
            // menuItem17
            // 
            this.menuItem17.MenuItems.Add(this.menuItem19);
            this.menuItem17.MenuItems.Add(this.menuItem20);
            this.menuItem17.Text = "Jednostki";
            // 
            // menuItem19
            // 
            this.menuItem19.Text = "Meter";
            this.menuItem19.Click += new System.EventHandler(this.menuItem19_Click);
            // 
            // menuItem20
            // 
            this.menuItem20.Text = "Feet";
            this.menuItem20.Click += new System.EventHandler(this.menuItem20_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Text = "Country";
            this.menuItem18.Click += new System.EventHandler(this.menuItem18_Click);
            // 
            // panelPrefix
            // 
            this.panelPrefix.BackColor = System.Drawing.SystemColors.Control;
            this.panelPrefix.Controls.Add(this.buttonPrefixOK);
            this.panelPrefix.Controls.Add(this.buttonPrefixCancel);
            this.panelPrefix.Controls.Add(this.labelPrefix);
            this.panelPrefix.Controls.Add(this.textBoxPrefix);
            this.panelPrefix.Location = new System.Drawing.Point(17, 138);
            this.panelPrefix.Name = "panelPrefix";
            this.panelPrefix.Size = new System.Drawing.Size(218, 37);
            this.panelPrefix.Visible = false;
            // 
            // buttonPrefixOK
            // 
            this.buttonPrefixOK.Location = new System.Drawing.Point(173, 7);
            this.buttonPrefixOK.Name = "buttonPrefixOK";
            this.buttonPrefixOK.Size = new System.Drawing.Size(34, 20);
            this.buttonPrefixOK.TabIndex = 21;
            this.buttonPrefixOK.Text = "OK";
            this.buttonPrefixOK.Click += new System.EventHandler(this.buttonPrefixOK_Click);
            // 
            // buttonPrefixCancel
            // 
            this.buttonPrefixCancel.Location = new System.Drawing.Point(118, 7);
            this.buttonPrefixCancel.Name = "buttonPrefixCancel";
            this.buttonPrefixCancel.Size = new System.Drawing.Size(49, 20);
            this.buttonPrefixCancel.TabIndex = 20;
            this.buttonPrefixCancel.Text = "cancel";
            this.buttonPrefixCancel.Click += new System.EventHandler(this.buttonPrefixCancel_Click);
            // 
            // labelPrefix
            // 
            this.labelPrefix.Location = new System.Drawing.Point(3, 9);
            this.labelPrefix.Name = "labelPrefix";
            this.labelPrefix.Size = new System.Drawing.Size(39, 20);
            this.labelPrefix.Text = "Prefix";
            // 
            // textBoxPrefix
            // 
            this.textBoxPrefix.Location = new System.Drawing.Point(43, 8);
            this.textBoxPrefix.Name = "textBoxPrefix";
            this.textBoxPrefix.Size = new System.Drawing.Size(69, 21);
            this.textBoxPrefix.TabIndex = 19;
            this.textBoxPrefix.Text = "abc";
            // 
            // labelPodzialka
            // 
            this.labelPodzialka.BackColor = System.Drawing.SystemColors.Control;
            this.labelPodzialka.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelPodzialka.Location = new System.Drawing.Point(0, 13);
            this.labelPodzialka.Name = "labelPodzialka";
            this.labelPodzialka.Size = new System.Drawing.Size(32, 11);
            this.labelPodzialka.Text = "100m";
            // 
            // labelWidok
            // 
            this.labelWidok.BackColor = System.Drawing.SystemColors.Control;
            this.labelWidok.Location = new System.Drawing.Point(3, 24);
            this.labelWidok.Name = "labelWidok";
            this.labelWidok.Size = new System.Drawing.Size(21, 20);
            this.labelWidok.Text = "XY";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.buttoninfo);
            this.panel1.Controls.Add(this.buttonAll);
            this.panel1.Controls.Add(this.buttonZoomMinus);
            this.panel1.Controls.Add(this.button1ZoomPlus);
            this.panel1.Location = new System.Drawing.Point(217, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(23, 116);
            // 
            // buttoninfo
            // 
            this.buttoninfo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.buttoninfo.Location = new System.Drawing.Point(3, 84);
            this.buttoninfo.Name = "buttoninfo";
            this.buttoninfo.Size = new System.Drawing.Size(15, 20);
            this.buttoninfo.TabIndex = 8;
            this.buttoninfo.Text = "i";
            this.buttoninfo.Click += new System.EventHandler(this.buttoninfo_Click);
            // 
            // buttonAll
            // 
            this.buttonAll.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.buttonAll.Location = new System.Drawing.Point(3, 60);
            this.buttonAll.Name = "buttonAll";
            this.buttonAll.Size = new System.Drawing.Size(15, 20);
            this.buttonAll.TabIndex = 7;
            this.buttonAll.Text = "[]";
            this.buttonAll.Click += new System.EventHandler(this.buttonAll_Click);
            // 
            // buttonZoomMinus
            // 
            this.buttonZoomMinus.Location = new System.Drawing.Point(3, 34);
            this.buttonZoomMinus.Name = "buttonZoomMinus";
            this.buttonZoomMinus.Size = new System.Drawing.Size(15, 20);
            this.buttonZoomMinus.TabIndex = 6;
            this.buttonZoomMinus.Text = "-";
            this.buttonZoomMinus.Click += new System.EventHandler(this.buttonZoomMinus_Click);
            // 
            // button1ZoomPlus
            // 
            this.button1ZoomPlus.Location = new System.Drawing.Point(3, 13);
            this.button1ZoomPlus.Name = "button1ZoomPlus";
            this.button1ZoomPlus.Size = new System.Drawing.Size(15, 15);
            this.button1ZoomPlus.TabIndex = 5;
            this.button1ZoomPlus.Text = "+";
            this.button1ZoomPlus.Click += new System.EventHandler(this.button1ZoomPlus_Click);
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.dataGrid1.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular);
            this.dataGrid1.Location = new System.Drawing.Point(3, 63);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.Size = new System.Drawing.Size(167, 69);
            this.dataGrid1.TabIndex = 7;
            this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
            // 
            // panelXml
            // 
            this.panelXml.BackColor = System.Drawing.SystemColors.Highlight;
            this.panelXml.Controls.Add(this.buttonXmlOK);
            this.panelXml.Controls.Add(this.listBoxXml);
            this.panelXml.Location = new System.Drawing.Point(13, 125);
            this.panelXml.Name = "panelXml";
            this.panelXml.Size = new System.Drawing.Size(221, 129);
            this.panelXml.Visible = false;
            // 
            // buttonXmlOK
            // 
            this.buttonXmlOK.Location = new System.Drawing.Point(175, 89);
            this.buttonXmlOK.Name = "buttonXmlOK";
            this.buttonXmlOK.Size = new System.Drawing.Size(36, 20);
            this.buttonXmlOK.TabIndex = 13;
            this.buttonXmlOK.Text = "OK";
            this.buttonXmlOK.Click += new System.EventHandler(this.buttonXmlOK_Click);
            // 
            // listBoxXml
            // 
            this.listBoxXml.Location = new System.Drawing.Point(15, 14);
            this.listBoxXml.Name = "listBoxXml";
            this.listBoxXml.Size = new System.Drawing.Size(142, 100);
            this.listBoxXml.TabIndex = 12;
            // 
            // LocalTimeTimer
            // 
            this.LocalTimeTimer.Enabled = true;
            this.LocalTimeTimer.Interval = 500;
            // 
            // Interpreter
            // 
            this.Interpreter.IsFixRequired = false;
            this.Interpreter.MaximumReconnectionAttempts = -1;
            this.Interpreter.ReadTimeout = System.TimeSpan.Parse("00:00:05");
            this.Interpreter.WriteTimeout = System.TimeSpan.Parse("00:00:05");
            this.Interpreter.AltitudeChanged += new GeoFramework.DistanceEventHandler(this.Interpreter_AltitudeChanged);
            this.Interpreter.SatelliteFixLost += new GeoFramework.Gps.SatelliteEventHandler(this.Interpreter_SatelliteFixLost);
            this.Interpreter.HorizontalPositionErrorChanged += new GeoFramework.DistanceEventHandler(this.Interpreter_HorizontalPositionErrorChanged);
            this.Interpreter.PositionChanged += new GeoFramework.PositionEventHandler(this.Interpreter_PositionChanged);
            this.Interpreter.SatelliteFixObtained += new GeoFramework.Gps.SatelliteEventHandler(this.Interpreter_SatelliteFixObtained);
            // 
            // panelGPS
            // 
            this.panelGPS.BackColor = System.Drawing.SystemColors.Info;
            this.panelGPS.Controls.Add(this.Dokladnosc);
            this.panelGPS.Controls.Add(this.label7);
            this.panelGPS.Controls.Add(this.labelWysokoscJednostki);
            this.panelGPS.Controls.Add(this.textBoxWysokosc);
            this.panelGPS.Controls.Add(this.label4);
            this.panelGPS.Controls.Add(this.textBoxSzerokoscSekundy);
            this.panelGPS.Controls.Add(this.label5);
            this.panelGPS.Controls.Add(this.textBoxSzerokoscMinuty);
            this.panelGPS.Controls.Add(this.label6);
            this.panelGPS.Controls.Add(this.textBoxSzerokoscStopnie);
            this.panelGPS.Controls.Add(this.label3);
            this.panelGPS.Controls.Add(this.textBoxDlugoscSekundy);
            this.panelGPS.Controls.Add(this.label2);
            this.panelGPS.Controls.Add(this.textBoxDlugoscMinuty);
            this.panelGPS.Controls.Add(this.label1);
            this.panelGPS.Controls.Add(this.textBoxDlugoscStopnie);
            this.panelGPS.Controls.Add(this.labelAltitude);
            this.panelGPS.Controls.Add(this.labelLongitude);
            this.panelGPS.Controls.Add(this.labelLatitude);
            this.panelGPS.Controls.Add(this.labelIloscSatelitowValue);
            this.panelGPS.Controls.Add(this.labelIloscSatelitow);
            this.panelGPS.Controls.Add(this.labelSource);
            this.panelGPS.Controls.Add(this.labelSourceValue);
            this.panelGPS.Controls.Add(this.buttonGPSOK);
            this.panelGPS.Controls.Add(this.buttonGetFromGPS);
            this.panelGPS.Controls.Add(this.buttonGPSReadFromFile);
            this.panelGPS.Controls.Add(this.buttonGPSWriteToFile);
            this.panelGPS.Controls.Add(this.buttonGPSClose);
            this.panelGPS.Location = new System.Drawing.Point(3, 16);
            this.panelGPS.Name = "panelGPS";
            this.panelGPS.Size = new System.Drawing.Size(234, 249);
            this.panelGPS.Visible = false;
            this.panelGPS.Paint += new System.Windows.Forms.PaintEventHandler(this.panelGPS_Paint);
            // 
            // Dokladnosc
            // 
            this.Dokladnosc.Location = new System.Drawing.Point(191, 129);
            this.Dokladnosc.Name = "Dokladnosc";
            this.Dokladnosc.Size = new System.Drawing.Size(38, 20);
            this.Dokladnosc.Text = "0";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(123, 129);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(62, 20);
            this.label7.Text = "Precision";
            // 
            // labelWysokoscJednostki
            // 
            this.labelWysokoscJednostki.Location = new System.Drawing.Point(134, 100);
            this.labelWysokoscJednostki.Name = "labelWysokoscJednostki";
            this.labelWysokoscJednostki.Size = new System.Drawing.Size(31, 20);
            this.labelWysokoscJednostki.Text = "m";
            // 
            // textBoxWysokosc
            // 
            this.textBoxWysokosc.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxWysokosc.Location = new System.Drawing.Point(65, 98);
            this.textBoxWysokosc.Name = "textBoxWysokosc";
            this.textBoxWysokosc.Size = new System.Drawing.Size(61, 20);
            this.textBoxWysokosc.TabIndex = 28;
            this.textBoxWysokosc.Text = "0";
            this.textBoxWysokosc.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxWysokosc.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(214, 71);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(22, 20);
            this.label4.Text = "\"";
            // 
            // textBoxSzerokoscSekundy
            // 
            this.textBoxSzerokoscSekundy.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxSzerokoscSekundy.Location = new System.Drawing.Point(158, 72);
            this.textBoxSzerokoscSekundy.Name = "textBoxSzerokoscSekundy";
            this.textBoxSzerokoscSekundy.Size = new System.Drawing.Size(53, 20);
            this.textBoxSzerokoscSekundy.TabIndex = 24;
            this.textBoxSzerokoscSekundy.Text = "0";
            this.textBoxSzerokoscSekundy.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxSzerokoscSekundy.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(141, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(11, 20);
            this.label5.Text = "\'";
            // 
            // textBoxSzerokoscMinuty
            // 
            this.textBoxSzerokoscMinuty.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxSzerokoscMinuty.Location = new System.Drawing.Point(115, 71);
            this.textBoxSzerokoscMinuty.Name = "textBoxSzerokoscMinuty";
            this.textBoxSzerokoscMinuty.Size = new System.Drawing.Size(24, 20);
            this.textBoxSzerokoscMinuty.TabIndex = 23;
            this.textBoxSzerokoscMinuty.Text = "0";
            this.textBoxSzerokoscMinuty.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxSzerokoscMinuty.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(101, 73);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(10, 20);
            this.label6.Text = "°";
            // 
            // textBoxSzerokoscStopnie
            // 
            this.textBoxSzerokoscStopnie.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxSzerokoscStopnie.Location = new System.Drawing.Point(67, 71);
            this.textBoxSzerokoscStopnie.Name = "textBoxSzerokoscStopnie";
            this.textBoxSzerokoscStopnie.Size = new System.Drawing.Size(34, 20);
            this.textBoxSzerokoscStopnie.TabIndex = 19;
            this.textBoxSzerokoscStopnie.Text = "0";
            this.textBoxSzerokoscStopnie.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxSzerokoscStopnie.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(214, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(22, 20);
            this.label3.Text = "\"";
            // 
            // textBoxDlugoscSekundy
            // 
            this.textBoxDlugoscSekundy.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxDlugoscSekundy.Location = new System.Drawing.Point(158, 40);
            this.textBoxDlugoscSekundy.Name = "textBoxDlugoscSekundy";
            this.textBoxDlugoscSekundy.Size = new System.Drawing.Size(53, 20);
            this.textBoxDlugoscSekundy.TabIndex = 17;
            this.textBoxDlugoscSekundy.Text = "0.0";
            this.textBoxDlugoscSekundy.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxDlugoscSekundy.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(141, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 20);
            this.label2.Text = "\'";
            // 
            // textBoxDlugoscMinuty
            // 
            this.textBoxDlugoscMinuty.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxDlugoscMinuty.Location = new System.Drawing.Point(115, 39);
            this.textBoxDlugoscMinuty.Name = "textBoxDlugoscMinuty";
            this.textBoxDlugoscMinuty.Size = new System.Drawing.Size(24, 20);
            this.textBoxDlugoscMinuty.TabIndex = 15;
            this.textBoxDlugoscMinuty.Text = "0";
            this.textBoxDlugoscMinuty.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxDlugoscMinuty.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(101, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(10, 20);
            this.label1.Text = "°";
            // 
            // textBoxDlugoscStopnie
            // 
            this.textBoxDlugoscStopnie.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.textBoxDlugoscStopnie.Location = new System.Drawing.Point(67, 39);
            this.textBoxDlugoscStopnie.Name = "textBoxDlugoscStopnie";
            this.textBoxDlugoscStopnie.Size = new System.Drawing.Size(34, 20);
            this.textBoxDlugoscStopnie.TabIndex = 13;
            this.textBoxDlugoscStopnie.Text = "0";
            this.textBoxDlugoscStopnie.TextChanged += new System.EventHandler(this.textBox_LostFocus);
            this.textBoxDlugoscStopnie.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // labelAltitude
            // 
            this.labelAltitude.Location = new System.Drawing.Point(5, 100);
            this.labelAltitude.Name = "labelAltitude";
            this.labelAltitude.Size = new System.Drawing.Size(61, 20);
            this.labelAltitude.Text = "Altitude";
            // 
            // labelLongitude
            // 
            this.labelLongitude.Location = new System.Drawing.Point(5, 40);
            this.labelLongitude.Name = "labelLongitude";
            this.labelLongitude.Size = new System.Drawing.Size(61, 20);
            this.labelLongitude.Text = "Longitude";
            // 
            // labelLatitude
            // 
            this.labelLatitude.Location = new System.Drawing.Point(5, 71);
            this.labelLatitude.Name = "labelLatitude";
            this.labelLatitude.Size = new System.Drawing.Size(61, 20);
            this.labelLatitude.Text = "Latitude";
            // 
            // labelIloscSatelitowValue
            // 
            this.labelIloscSatelitowValue.Location = new System.Drawing.Point(62, 129);
            this.labelIloscSatelitowValue.Name = "labelIloscSatelitowValue";
            this.labelIloscSatelitowValue.Size = new System.Drawing.Size(44, 20);
            this.labelIloscSatelitowValue.Text = "0";
            // 
            // labelIloscSatelitow
            // 
            this.labelIloscSatelitow.Location = new System.Drawing.Point(7, 129);
            this.labelIloscSatelitow.Name = "labelIloscSatelitow";
            this.labelIloscSatelitow.Size = new System.Drawing.Size(49, 20);
            this.labelIloscSatelitow.Text = "Satelites";
            // 
            // labelSource
            // 
            this.labelSource.Location = new System.Drawing.Point(57, 8);
            this.labelSource.Name = "labelSource";
            this.labelSource.Size = new System.Drawing.Size(59, 20);
            this.labelSource.Text = "source :";
            // 
            // labelSourceValue
            // 
            this.labelSourceValue.Location = new System.Drawing.Point(123, 8);
            this.labelSourceValue.Name = "labelSourceValue";
            this.labelSourceValue.Size = new System.Drawing.Size(92, 20);
            this.labelSourceValue.Text = "???";
            // 
            // buttonGPSOK
            // 
            this.buttonGPSOK.Location = new System.Drawing.Point(80, 219);
            this.buttonGPSOK.Name = "buttonGPSOK";
            this.buttonGPSOK.Size = new System.Drawing.Size(72, 20);
            this.buttonGPSOK.TabIndex = 12;
            this.buttonGPSOK.Text = "OK";
            this.buttonGPSOK.Click += new System.EventHandler(this.buttonGPSOK_Click);
            // 
            // buttonGetFromGPS
            // 
            this.buttonGetFromGPS.Location = new System.Drawing.Point(121, 166);
            this.buttonGetFromGPS.Name = "buttonGetFromGPS";
            this.buttonGetFromGPS.Size = new System.Drawing.Size(105, 20);
            this.buttonGetFromGPS.TabIndex = 8;
            this.buttonGetFromGPS.Text = "Get From GPS";
            this.buttonGetFromGPS.Click += new System.EventHandler(this.buttonGetFromGPS_Click);
            // 
            // buttonGPSReadFromFile
            // 
            this.buttonGPSReadFromFile.Location = new System.Drawing.Point(5, 191);
            this.buttonGPSReadFromFile.Name = "buttonGPSReadFromFile";
            this.buttonGPSReadFromFile.Size = new System.Drawing.Size(109, 20);
            this.buttonGPSReadFromFile.TabIndex = 7;
            this.buttonGPSReadFromFile.Text = "Read From File";
            this.buttonGPSReadFromFile.Click += new System.EventHandler(this.buttonGPSReadFromFile_Click);
            // 
            // buttonGPSWriteToFile
            // 
            this.buttonGPSWriteToFile.Location = new System.Drawing.Point(5, 165);
            this.buttonGPSWriteToFile.Name = "buttonGPSWriteToFile";
            this.buttonGPSWriteToFile.Size = new System.Drawing.Size(109, 20);
            this.buttonGPSWriteToFile.TabIndex = 3;
            this.buttonGPSWriteToFile.Text = "Write to file";
            this.buttonGPSWriteToFile.Click += new System.EventHandler(this.buttonGPSWriteToFile_Click);
            // 
            // buttonGPSClose
            // 
            this.buttonGPSClose.Location = new System.Drawing.Point(120, 191);
            this.buttonGPSClose.Name = "buttonGPSClose";
            this.buttonGPSClose.Size = new System.Drawing.Size(106, 20);
            this.buttonGPSClose.TabIndex = 1;
            this.buttonGPSClose.Text = "Close";
            this.buttonGPSClose.Click += new System.EventHandler(this.buttonGPSClose_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panelGPS);
            this.Controls.Add(this.panelXml);
            this.Controls.Add(this.panelPrefix);
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelWidok);
            this.Controls.Add(this.labelPodzialka);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "CaveExplorer";
            this.Deactivate += new System.EventHandler(this.Form1_Deactivate);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
            this.Activated += new System.EventHandler(this.Form1_Activated);
            this.Click += new System.EventHandler(this.Form1_Click);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.panelPrefix.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelXml.ResumeLayout(false);
            this.panelGPS.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
