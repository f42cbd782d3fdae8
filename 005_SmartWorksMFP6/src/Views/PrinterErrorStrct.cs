using SmartWorks_MFP6.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SmartWorks_MFP6.Views
{

	internal struct PrinterErrorStrct
	{
		public PrinterErrorStrct(string errorMessage, int val)
		{
			ErrorStr = errorMessage;
			Errorval = val;
		}

		public string ErrorStr;
		public int Errorval;

		public static readonly IList<PrinterErrorStrct> ErrArray = new ReadOnlyCollection<PrinterErrorStrct>(new[]
		{
			new PrinterErrorStrct(Resources.InkErrorString, 5457),			// Ink Unit Cover Open(YMCK) 	
			new PrinterErrorStrct(Resources.InkErrorString, 5458),			// Ink Unit Cover Open(GR/PRBk) 
			new PrinterErrorStrct(Resources.PaperErrorString, 4177),			// Size Error(Cst1)		
			new PrinterErrorStrct(Resources.PaperErrorString, 4178),			// Size Error(Cst2)		
			new PrinterErrorStrct(Resources.PaperErrorString, 4180),			// Size Error(Cst4)		
			new PrinterErrorStrct(Resources.PaperErrorString, 4181),			// Size Error(Cst5)		
			new PrinterErrorStrct(Resources.PaperErrorString, 4182),			// Size Error(Cst6)		
			new PrinterErrorStrct(Resources.PaperErrorString, 4183),			// Size Error(ASF)		
			new PrinterErrorStrct(Resources.PaperEmptyString, 4184),			// Paper Empty Error(Hold)	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4185),			// Paper Empty Error(Insert)	
			new PrinterErrorStrct(Resources.InkTankCoverOpenString, 4624),	// Ink Tank Open Error		
			new PrinterErrorStrct(Resources.InkLowString, 5376),				// Ink Near Empty Error1	
			new PrinterErrorStrct(Resources.InkEmptyString, 5488),			// Ink Empty Error	
			new PrinterErrorStrct(Resources.InkErrorString, 5489),			// Ink Unit Error
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 12288),		// Head Number Error
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 12289),		// Head Installation Error
			new PrinterErrorStrct(Resources.PrinterErrorString, 12545),		//VP Temp Timeout Error
			new PrinterErrorStrct(Resources.CallServiceString, 12800),		// Call of Service 1
			new PrinterErrorStrct(Resources.CallServiceString, 12801),		// Call of Service 2
			new PrinterErrorStrct(Resources.MaintenanceCartridgeFullString, 12880), // Maintenance Cartridge Full
			new PrinterErrorStrct(Resources.FileErrorString, 13056),			//Color Adj. Setting Error(0001)	
			new PrinterErrorStrct(Resources.FileErrorString, 13057),			//Color Adj. Setting Error(0010)	
			new PrinterErrorStrct(Resources.FileErrorString, 13058),			//Color Adj. Setting Error(0011)	
			new PrinterErrorStrct(Resources.FileErrorString, 13059),			//Color Adj. Setting Error(0100)	
			new PrinterErrorStrct(Resources.FileErrorString, 13060),			//Color Adj. Setting Error(0101)	
			new PrinterErrorStrct(Resources.PrinterErrorString, 13062),	// Color Adj. Setting Error,(Error Code3)
			new PrinterErrorStrct(Resources.FileErrorString, 13072),			//CMM File Error(xcLUT)	
			new PrinterErrorStrct(Resources.FileErrorString, 13073),			//CMM File Error(xDeviceRGB)	
			new PrinterErrorStrct(Resources.FileErrorString, 13074),			//CMM File Error(xDeviceLink)	
			new PrinterErrorStrct(Resources.FileErrorString, 13075),			//CMM File Error(xNamedColor)	
			new PrinterErrorStrct(Resources.FileErrorString, 13076),			//CMM File Error(xNamedColor2)	
			new PrinterErrorStrct(Resources.FileErrorString, 13077),			//CMM File Error(xProfileSequence)
			new PrinterErrorStrct(Resources.FileErrorString, 13078),			//CMM File Error(xProfileSequenceID)
			new PrinterErrorStrct(Resources.FileErrorString, 13079),			//CMM File Error(xDeviceGray)	
			new PrinterErrorStrct(Resources.FileErrorString, 13080),			//CMM File Error(xDeviceCMYK)	
			new PrinterErrorStrct(Resources.FileErrorString, 13081),			//CMM File Error(xDeviceCMYK5)	
			new PrinterErrorStrct(Resources.FileErrorString, 13105),			//CMM Data Error(xcLUT)	
			new PrinterErrorStrct(Resources.FileErrorString, 13106),			//CMM Data Error(xDeviceRGB)	
			new PrinterErrorStrct(Resources.FileErrorString, 13107),			//CMM Data Error(xDeviceLink)	
			new PrinterErrorStrct(Resources.FileErrorString, 13108),			//CMM Data Error(xNamedColor)	
			new PrinterErrorStrct(Resources.FileErrorString, 13109),			//CMM Data Error(xNamedColor2)	
			new PrinterErrorStrct(Resources.FileErrorString, 13110),			//CMM Data Error(xProfileSequence)
			new PrinterErrorStrct(Resources.FileErrorString, 13111),			//CMM Data Error(xDeviceGray)	
			new PrinterErrorStrct(Resources.FileErrorString, 13112),			//CMM Data Error(xDeviceCMYK)	
			new PrinterErrorStrct(Resources.FileErrorString, 13120),			//Dictionary Error(English)	
			new PrinterErrorStrct(Resources.FileErrorString, 13121),			//Dictionary Error(UnitInch)	
			new PrinterErrorStrct(Resources.FileErrorString, 13122),			//Dictionary Error(Common)	
			new PrinterErrorStrct(Resources.FileErrorString, 13136),			//Hot Water File Error 	
			new PrinterErrorStrct(Resources.FileErrorString, 13137),			//Hot Water System File Error 	
			new PrinterErrorStrct(Resources.FileErrorString, 13138),			//Hot Water Model File Error 	
			new PrinterErrorStrct(Resources.PrinterErrorString, 13331),		//FBiz Use Error 	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13369),			//ESP_No response from printer(NIC) 
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13376),			//ESP_HTTP Transmission Error(NIC)	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13377),			//ESP_HTTP Authentication Error(NIC)	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13382),			//ESP_Unlawful data to printer-515(NIC)	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13383),			//ESP_Printer memory overflow54(NIC)	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13384),			//ESP_Unable to reach to printer(NIC)	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13393),			//ESP_Failed to configure Port(NIC)	
			new PrinterErrorStrct(Resources.PaperFullString, 16680), // Paper Full Error 	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4096),			// CST1 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4097),			// CST2 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4098),			// CST3 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4101),			// CST6 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4102),			// ASF1 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4106),			// Multipurpose Tray Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4107),			// ASF2 Paper Empty Error	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4110),		// Feed PC Setting Error	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4111),		// Feed Slot Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4114),			// CST5 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 4115),			// Multipurpose Paper Type Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 4120),			// CST7 Paper Type Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 4121),			// CST8 Paper Type Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4129),			// Multipurpose Tray Empty Error
			new PrinterErrorStrct(Resources.PaperEmptyString, 4130),			// CST1 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4131),			// CST2 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4132),			// CST5 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4133),			// CST7 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4148),			// CST7 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4149),			// CST9 Paper Empty Error	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4150),			// CST10 Paper Empty Error	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4153),		// Feed PC Setting Error2
			new PrinterErrorStrct(Resources.PrinterErrorString, 4160),		// Mismatch Slot Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 4161),			// CST1 Paper Type Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 4193),			// CST3 Paper Type Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 4194),			// CST9 Paper Type Error
			new PrinterErrorStrct(Resources.PrinerCoverOpenString, 4608),		//Cover Open Error(Front Cover)	
			new PrinterErrorStrct(Resources.InkTankCoverOpenString, 4609),	// Ink Tank Open Error(Front Cover+Ink)	
			new PrinterErrorStrct(Resources.InkTankCoverOpenString, 4613),	// Ink Tank Open Error(Front Cover+Right Cover)	
			new PrinterErrorStrct(Resources.InkTankCoverOpenString, 4615),	// Ink Tank Open Error(Front Cover+Ink+Right Cover) 
			new PrinterErrorStrct(Resources.InkTankCoverOpenString, 4755),	// Ink Tank Open Error(Front Cover+Ink+Right Cover)
			new PrinterErrorStrct(Resources.PaperEmptyString, 4612),			// Paper Empty and Front Cover Open Error(CST)	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4616),			// Paper Empty and Front Cover Open Error (Front cover Ink) 
			new PrinterErrorStrct(Resources.PaperEmptyString, 4617),			// Paper Empty and Front Cover Open Error (Front Cover Right Cover)
			new PrinterErrorStrct(Resources.PaperEmptyString, 4614),			// Paper Empty and Front Cover Open Error(CST+ Ink+ Right Cover) 
			new PrinterErrorStrct(Resources.ReleaseLeverErrorString, 4627),	// Release Lever State Error	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4628),			// Release Lever State Error 2	
			new PrinterErrorStrct(Resources.PaperCoverErrorString, 4630),		// Paper Cover Home position Error(in Jam)	
			new PrinterErrorStrct(Resources.PaperCoverErrorString, 4631),		// Paper Cover Home position Error(Print Time)	
			new PrinterErrorStrct(Resources.TransportCoverOpenString, 4633),	// Transport Cover Open Error	
			new PrinterErrorStrct(Resources.TransportCoverOpenString, 4634),	// Transport Cover Open Error	
			new PrinterErrorStrct(Resources.TransportCoverOpenString, 4635),	// Transport Cover Open Error	
			new PrinterErrorStrct(Resources.PrinerCoverOpenString, 4636),		// Cover Open Error (Front+Transport Cover)	
			new PrinterErrorStrct(Resources.GuideArmOpenString, 4639),		// Guide Arm Open Error	
			new PrinterErrorStrct(Resources.PaperTrayClosedString, 4688),		// Paper Tray Close Error	
			new PrinterErrorStrct(Resources.ManualFeedTrayOpenString, 4705),	// Manual Feed Guide Open Error	
			new PrinterErrorStrct(Resources.PrinerCoverOpenString, 4720),		// Cover Open Error(Manual Feed)	
			new PrinterErrorStrct(Resources.PaperJamString, 4864),		//Pickup Delay Jam	
			new PrinterErrorStrct(Resources.PaperErrorString, 4870),			// Paper Cool Fan Error(Slow)	
			new PrinterErrorStrct(Resources.PaperErrorString, 4872),			// Paper Cool Fan Error(Stop)	
			new PrinterErrorStrct(Resources.PaperJamString, 4887),		//Flapper R Jam	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4888),		// Front End Paper Sensor Error(Edge Sensor) 
			new PrinterErrorStrct(Resources.PaperErrorString, 4898),			// id roller Counter Clock
			new PrinterErrorStrct(Resources.PaperErrorString, 4899),			// Machine Temp Error(Low)	
			new PrinterErrorStrct(Resources.PaperErrorString, 4900),			// Machine Temp Error(High)	
			new PrinterErrorStrct(Resources.PaperEmptyString, 4901),			// Ack Invalid	(Centre Back Cooling fan)
			new PrinterErrorStrct(Resources.PaperJamString, 4902),		//Pickup Stationary Jam	
			new PrinterErrorStrct(Resources.PaperJamString, 4903),		//Feed Stationary Jam	
			new PrinterErrorStrct(Resources.PaperJamString, 4904),		//Exit Stationary Jam	
			new PrinterErrorStrct(Resources.PaperJamString, 4905),		//Internal Delivery Stationar Jam	
			new PrinterErrorStrct(Resources.PaperJamString, 4913),		//Pickup Jam Access	
			new PrinterErrorStrct(Resources.PaperJamString, 4914),		//Pickup delay	
			new PrinterErrorStrct(Resources.PaperJamString, 4915),		//Feed Jam Access	
			new PrinterErrorStrct(Resources.PaperJamString, 4916),		//Feed Delay	
			new PrinterErrorStrct(Resources.PaperJamString, 4917),		//Exit Jam Access	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4918),		//Exit Delay	
			new PrinterErrorStrct(Resources.PrinterErrorString, 4928),		//Sheet was ejected at slow speed.	
			new PrinterErrorStrct(Resources.PrinerCoverOpenString, 4945),		// Cover Open Error(Jam)	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5121),		// Print Head Life Error 	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5123),		//FAXTH Heat NG(2 time)	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5126),		//HAXTH Operation Error	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5125),		//HAXTH nozzle Initialization Error	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5126),		//Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5127),		//Flush Prohitition	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5134),		//Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5223),		//Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5128),		// ID Recovery Unit not connected while CMYK print	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5129),		// ID Recovery Unit not connected while ProtectBk print
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5130),		// ID Recovery Unit not connected while Ink exchange 
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5131),		// Want to change to CMYK Print	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5133),		// Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5135),		// Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5222),		// Warning	
			new PrinterErrorStrct(Resources.PrinterErrorString, 5224),		// Need to pull out once ink eraser head recovery unit and make the setting again	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5239),		// Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5240),		// The number of the error of the head is too much	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5241),		// Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5248),		// Warning	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5253),		//Double count invalid (Can be ignored)	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5265),		// Change rank has been attempted whilst MleReg_Cor_Tim.BIN file modified.	
			new PrinterErrorStrct(Resources.PrinterErrorString, 5266),		// System soft error 	
			new PrinterErrorStrct(Resources.MaintenanceCartridgeErrorString, 5267),	// Maintenance cartridge not connected or defective	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5268),		// Printer detects invalid i1B_i1G ADC data.	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 5269),		// Printer detects invalid i8B_i9B ADC data.	
			new PrinterErrorStrct(Resources.InkEmptyString, 5632),			// Ink Unit Empty(YMCK) 	
			new PrinterErrorStrct(Resources.InkTankErrorString, 5728),		// Ink Tank Error(BK)	
			new PrinterErrorStrct(Resources.InkTankErrorString, 5761),		// Ink Tank Error(BK)	
			new PrinterErrorStrct(Resources.InkTankErrorString, 5764),		// Ink Tank Error(C)	
			new PrinterErrorStrct(Resources.InkTankErrorString, 5771),		// Ink Tank Error(M)	
			new PrinterErrorStrct(Resources.InkTankErrorString, 5772),		// Ink Tank Error(Y)	
			new PrinterErrorStrct(Resources.InkEmptyString, 5784),			// Ink Empty Error(BK)	
			new PrinterErrorStrct(Resources.InkEmptyString, 5785),			// Ink Empty Error(BK)	
			new PrinterErrorStrct(Resources.InkAbsorberFullString, 5888),	// Ink Absorber Full Error1	
			new PrinterErrorStrct(Resources.InkAbsorberFullString, 5889),	// Ink Absorber Full Error2	
			new PrinterErrorStrct(Resources.InkAbsorberFullString, 5910),	// Ink Absorber Full Error3	
			new PrinterErrorStrct(Resources.MaintenanceCartridgeFullString, 5920),	// Maintenance Cartridge Full	
			new PrinterErrorStrct(Resources.MaintenanceCartridgeErrorString, 5921),	// Mainteance Cartridge Error 	
			new PrinterErrorStrct(Resources.MaintenanceCartridgeErrorString, 5922),	// Maintenance Cartridge Error2(Before printing)	
			new PrinterErrorStrct(Resources.InkErrorString, 5936),			// Ink Unit Error 	
			new PrinterErrorStrct(Resources.InkErrorString, 5937),			// Ink Unit Error2 	
			new PrinterErrorStrct(Resources.InkEmptyString, 5969),			// Ink Empty Error(BK)	
			new PrinterErrorStrct(Resources.InkEmptyString, 5970),			// Ink Empty Error(C)	
			new PrinterErrorStrct(Resources.InkEmptyString, 5971),			// Ink Nearly Empty Error(C)	
			new PrinterErrorStrct(Resources.InkLowString, 5974),				// Ink Near Empty Error1(BK)	
			new PrinterErrorStrct(Resources.InkErrorString, 5975),			// Ink Unit Error(BK)	
			new PrinterErrorStrct(Resources.MultipurposeTrayGuideClosedString, 6224),	// Manual Feed Tray Guide Close Error(Paper detected)	
			new PrinterErrorStrct(Resources.MultipurposeTrayGuideOpenString, 6225),	// Manual Feed Tray Guide Open Error(Paper not detected)	
			new PrinterErrorStrct(Resources.MultipurposeTrayGuideClosedString, 6229),	// Manual Feed Tray Close Error(Paper detected)	
			new PrinterErrorStrct(Resources.MultipurposeTrayGuideOpenString, 6230),	// Manual Feed Tray Open Error(Paper not detected)	
			new PrinterErrorStrct(Resources.MultipurposeTrayGuideOpenString, 6231),	// Manual Feed Tray Open Error(Job pausing time)
			new PrinterErrorStrct(Resources.PrinterErrorString, 6261),		// Registration Error	
			new PrinterErrorStrct(Resources.PrinterErrorString, 6272),		// Registration Error	
			new PrinterErrorStrct(Resources.PrinterErrorString, 6273),		// Registration Error	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 6288),		// Printer detect fixed error	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 8193),			// EPM(Open_LibUSB : LibUSB open fail)
			new PrinterErrorStrct(Resources.CommunicationErrorString, 8194),			// EPM(Open_LibUSB : Claim Interface fail)
			new PrinterErrorStrct(Resources.PaperErrorString, 8450),			// "Pickup Delay Jam(S_LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8451),			// "Pickup Stationary Jam(S_LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8468),			// "Pickup Delay Jam(ADU)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8483),			// "Pickup Stationary Jam(LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8496),			// "Feed Pickup Access Jam(LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8497),			// "Feed Pickup Access Jam(S_LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8498),			//"Feed Pickup Delay Jam(LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8499),			//"Feed Pickup Access Jam(S_LCF)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 8500),			//"Feed Pickup Delay Jam(ADU)"	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 9472),		// No response counter	
			new PrinterErrorStrct(Resources.PrinterErrorString, 9473),		// Event ACK NG	
			new PrinterErrorStrct(Resources.PrinterErrorString, 9474),		// Event commmand processing NG	
			new PrinterErrorStrct(Resources.PrinterErrorString, 9475),		// Not controlled	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 12288),		// Head Not connected Error	
			new PrinterErrorStrct(Resources.PaperErrorString, 13062),			//"Color Adj. Setting Error (Error Code 3) "	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13332),			//-xICC File Error-xcLUT"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13333),			//-xICC File Error-xDeviceRGB"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13334),			//-xICC File Error-xDeviceLink"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13335),			//-xICC File Error-xNamedColor"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13336),			//-xICC File Error-xNamedColor2"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13337),			//-xICC File Error-xProfileSequence"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13344),			//-xICC Data Error-xcLUT"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13345),			//-xICC Data Error-xDeviceRGB"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13346),			//-xICC Data Error-xDeviceLink"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13347),			//-xICC Data Error-xNamedColor"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 13348),			//-xICC Data Error-xNamedColor2"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 16643),		//"Job canceled during job running"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16644),			//"Paper size error multipage[0]"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16647),			//"Paper size error multipage[3]"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16649),			//"Paper type mismatch[1]"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16657),			//"cassette paper size FR conversion Error(CST1)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16658),			//"cassette paper size FR conversion Error(CST2)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16659),			//"cassette paper size FR conversion Error(CST4)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16660),			//"cassette paper size FR conversion Error(CST5)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16661),			//"cassette paper size FR conversion Error(CST6)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16662),			//"cassette paper size FR conversion Error(CST7)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16663),			//"cassette paper size FR conversion Error(CST8)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16664),			//"cassette paper size FR conversion Error(CST9)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16665),			//"cassette paper size FR conversion Error(CST10)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16672),			//"multipurpose tray paper size FR conversion Error"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16673),			//"cassette paper size FR conversion Error(CST1)[TEST]"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16674),			//"cassette paper size FR conversion Error(CST2)[TEST]"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16675),			//"cassette paper size FR conversion Error(CST3)[TEST]"	
			new PrinterErrorStrct(Resources.PaperErrorString, 16676),			//"multipurpose tray paper size FR conversion Error[TEST]"	
			new PrinterErrorStrct(Resources.PaperFullString, 16679),			//"MP tray re-fill while printing"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18433),		//"[0] Job Dumped Error — PJL command access NG"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18435),		//"[2] Job Dumped Error — PJL command access NG"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18436),		//"[0] Job Dumped Error — Copy card parts mounting Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18437),		//"[1] Job Dumped Error — Copy card parts mounting Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18438),		//"[0] Job Dumped Error — USB connection is only Copy card"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18439),		//"[1] Job Dumped Error — USB connection is only Copy card"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18440),		//"[0] Job Dumped Error — DPDL command access NG"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18441),		//"[1] Job Dumped Error — DPDL command access NG"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18442),		//"[0] Job Dumped Error — PJL_OPENAPI selection Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18443),		//"[1] Job Dumped Error — DPDL command analysis Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18444),		//"[0] Job Dumped Error — Print data analysis Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18445),		//"[1] Job Dumped Error — Print data analysis Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18446),		//"[0] Job Dumped Error — Print data analysis Error(MIX format etc…)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18447),		//"[1] Job Dumped Error — Print data analysis Error(MIX format etc…)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18448),		//"[0] Job Dumped Error — Data cannot be interpreted(View data broken etc…)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18449),		//"[1] Job Dumped Error — Data cannot be interpreted(View data broken etc…)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18450),		//"[0] Job Dumped Error — USB interface analysis Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18451),		//"[1] Job Dumped Error — USB interface analysis Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18452),		// "[2] Job Dumped Error — PJL command interpretation Error(S/W)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18453),		// "[2] Job Dumped Error — Print data interpretation Error(S/W)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18454),		// "[2] Job Dumped Error — IMC standby dead (While S/W is hung up)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18688),		//"A3 Full size mode Print Forbid notice when C0100P small size set"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18689),		// "Occurrence of acceptance data analysis Error"
			new PrinterErrorStrct(Resources.PrinterErrorString, 18691),		//"Can not process to occurrence Error(S/W)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18693),		//"Forbid notice when guide pull-out until completion of discharge arriving"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18697),		//"Reject print data while daily inspection"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18704),			//"[0]]Acceptance communication Error"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18705),			//"[1]]Acceptance communication Error"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18707),			//"[3]]Acceptance communication Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18720),		//"Reception period planning value excess Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18722),		//"Reception period prediction value excess Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18723),		//"Reception period planning value excess Warning"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18724),			// "Media type usage prohibited"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18725),		//"Media usage is not registered(Notice)"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18726),			// "Media type usage prohibited(Cassette 5)"
			new PrinterErrorStrct(Resources.PrinterErrorString, 18727),		//"Media usage is not registered(Notice)(Cassette 5)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18737),		//" [Warning] Lose packages to specify next media when waiting for job"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 18738),		//"[Error] Lose packages to specify next media when waiting for job"	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 18739),		//"Head rank is wrong(Print permission)"	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 18740),		//"Head rank is wrong(Print forbid)"	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 18741),		//"Change to Protect Bk print by Head B rank"	
			new PrinterErrorStrct(Resources.PrintHeadErrorString, 18743),		//"Exchange print by remaining ink and the number of head errors 2nd time"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18744),			//"Intersecting control reservation is more than paper feed buffer control support number"	
			new PrinterErrorStrct(Resources.PaperErrorString, 18745),			//"Intersecting control reservation is more than paper TIJ buffer control support number"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18768),			//"[Cassette]Fixed CRC Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18769),			//"[Cassette]Dynalic CRC Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18770),			//"[ICOMS]Fixed CRC Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18771),			//"[ICOMS]Dynalic CRC Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18772),			//"[Icoms]Life cycle count up Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18773),			//"[Cassette]Storage information mismatch Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18774),			//"[ICOMS]Machine number mismatch Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18775),			//"[ICOMS]Maker classification differ error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18777),			//"[Icoms]Machine type code acquisition Error"	
			new PrinterErrorStrct(Resources.CommunicationErrorString, 18778),			//"[Icoms]Maker code acquisition Error"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 20992),		//Forbid notice when guide pull-out until completion of discharge arriving
			new PrinterErrorStrct(Resources.PrinterErrorString, 25858),		// Call of service error
			new PrinterErrorStrct(Resources.PrinterErrorString, 26880),		//"FB Printer IdRot abnormality jam(2nd sheet and later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26881),		//"FB Printer IdRot abnormality trouble(1st sheet)
			new PrinterErrorStrct(Resources.PrinterErrorString, 26882),		//"FB Printer IdRot abnormality trouble(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26896),		//"FB Printer IdRotSpecial abnormality jam(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26897),		//"FB Printer IdRotSpecial abnormality trouble(1st sheet)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26912),		//"FB Printer print timeped"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26657),		//"FB Printer RorSP switching abnormality jam(1 or later"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26928),		//"FB Printer Transfer current H- intensity jam(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26929),		//"FB Printer Transfer current H- intensity trouble(1st sheet)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26930),		//"FB Printer Transfer current H- intensity trouble(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26944),		//"Transfer current L- intensity jam(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26945),		//"Transfer current L- intensity trouble(1st sheet)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26946),		//"Transfer current L- intensity trouble(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26947),		//"Transfer current H- is inversion jam(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26948),		//"Transfer current H- is inversion trouble(1st sheet)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26949),		//"FB Printer Transfer current H- is inversion trouble(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26950),		//"Transfer current L- is inversion jam(2nd or later)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 26931),		//"Transfer current L- is inversion trouble(1st sheet)"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 36864),		//Clear spool file of more than 1000MB in PDL domain	
			new PrinterErrorStrct(string.Concat(Resources.CallServiceString, " (XXXX)"), 65534), //"Call service (XXXX)"	
			new PrinterErrorStrct(Resources.PrinterBusyString, 53507),			//"XXX Not ready"	
			new PrinterErrorStrct(Resources.PrinterBusyString, 53508),			//"Service mode in progress"	
			new PrinterErrorStrct(Resources.PrinterBusyString, 53509),			//"Unavailable while copying"	
			new PrinterErrorStrct(Resources.PrinterBusyString, 53510),			//"Unavailable while Printing"	
			new PrinterErrorStrct(Resources.PrinterBusyString, 53511),			//"Unavailable while Storing"	
			new PrinterErrorStrct(Resources.PrinterBusyString, 53512),			//"Unavailable while Recalling"	
			new PrinterErrorStrct(Resources.PrinterErrorString, 6192),		//Color Adj. Setting Error(xNamedColor2)
			new PrinterErrorStrct(Resources.PrinterErrorString, 26949),
			new PrinterErrorStrct(Resources.PrinterErrorString, 26950),
			new PrinterErrorStrct(Resources.PrinterErrorString, 26931),
			new PrinterErrorStrct(Resources.PrinterErrorString, 36864),
			new PrinterErrorStrct(Resources.PrinterErrorString, 13378), //ESP_Cannot interpret. Internal error(NIC)	
			new PrinterErrorStrct(Resources.PrinterErrorString, 13379), // ESP_Cannot interpret. SelectStream(NIC)
			new PrinterErrorStrct(Resources.PrinterErrorString, 13380),// ESP_Cannot interpret. CCF(NIC)
			new PrinterErrorStrct(Resources.PrinterErrorString, 13381)// ESP_Cannot interpret. MSGBOX(NIC)
		});
	}
}
