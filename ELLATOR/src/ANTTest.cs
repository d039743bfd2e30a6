/*
 * Runs an endless manual test on an FEC channel and an HR channel from the shared manager. Both
 * channels are created with default device numbers, given decoding handlers on DataIn and set up.
 * A once-a-second loop then re-runs Setup on whichever channel is neither connected nor pending.
 * While the FEC channel is connected, the loop sends a repeating cycle of data-page requests.
 * Incoming pages are decoded and written to per-profile trace channels.
 */
using System;
using GARVATRO.Device.ANT;
using GARVATRO.Device.ANT.FEC;
using GARVATRO.Device.ANT.HR;
using RequestDataPage = GARVATRO.Device.ANT.FEC.RequestDataPage;
using PELLERIX.Trace;

namespace GARVATRO
{
   public class ANTTest
   {
      static TraceChannel fecChannel;
      static TraceChannel hrChannel;
      static public void TESTANT()
      {
         fecChannel = new TraceChannel("FEC");
         hrChannel = new TraceChannel("HR");

         // Without an open ANT device it returns at once; otherwise the loop below never exits.
         if (!ANTManager.Instance.ANTPresent)
            return;

         ANTDevice dev = ANTManager.Instance.CreateFECDevice();
         dev.DataIn += Ant_DataIn;
         dev.Setup();

         ANTDevice hrm = ANTManager.Instance.CreateHRDevice();
         hrm.DataIn += Ant_HeartRateDataIn;
         hrm.Setup();

         // DateTime ticks are 100 ns units, so all timing below is measured in ticks.
         long lastPageRequestTime = DateTime.UtcNow.Ticks;
         int pageRequestState = 0;
         do
         {
            if (!hrm.Connected && !hrm.Pending)
               hrm.Setup();

            if (dev.Connected)
            {
               // 500000 * 100 = 50,000,000 ticks, which is 5 seconds.
               if ((DateTime.UtcNow.Ticks - lastPageRequestTime) > 500000 * 100)
               {
                  // Once 5 seconds have passed, each one-second pass advances the state: states 0
                  // to 2 request one page each, and at state 10 the cycle resets. The time is
                  // restamped only at that reset, so the next cycle starts about 5 seconds later.
                  if (pageRequestState < 10) //loop 10 times
                  {
                     RequestDataPage request = new RequestDataPage();
                     request.CommandType = CommandType.Request;
                     request.RequestedTransmisionResponse = 0x80; //just once
                     switch (pageRequestState)
                     {
                        case 0: request.RequestedPageNumber = 0x50; break;//Manu ID
                        case 1: request.RequestedPageNumber = 0x51; break;//Product Info
                        case 2: request.RequestedPageNumber = 0x37; break;//User Configuration
                     }
                     // States 3 to 9 set no page number, so they send only if RequestDataPage's
                     // own default is above zero.
                     if (request.RequestedPageNumber > 0)
                     {
                        fecChannel.WriteLine("OUT:  " + request.ToString());
                        if (!dev.DataOut(request.Encode()))
                           fecChannel.Fail("Request " + request.RequestedPageNumber.ToString("X2") + " failed");
                     }
                     pageRequestState++;
                  }
                  else
                  {
                     pageRequestState = 0;
                     lastPageRequestTime = DateTime.UtcNow.Ticks;
                  }
               }
            }
            else
            {
               // Skipping Setup while a search is pending avoids reopening a channel that is still
               // looking for its sender.
               if (!dev.Pending)
                  dev.Setup();
            }
            System.Threading.Thread.Sleep(1000);
         } while (true);
      }

      static void Ant_HeartRateDataIn(byte[] data)
      {
         // Data that DecodePage does not turn into a page comes back as null and is dropped.
         HRDataPage dp = HRDataPage.DecodePage(data);
         if (dp != null)
         {
            hrChannel.WriteLine("IN:  " + dp.ToString());
         }
      }

      static void Ant_DataIn(byte[] data)
      {
         FECDataPage dp = FECDataPage.DecodePage(data);
         if (dp != null)
         {
            // 55 is 0x37, the page requested in state 2. Its raw bytes are traced before the
            // decoded form.
            if(dp.DataPageNumber==55)
               fecChannel.WriteLine("UserConf: " + BitConverter.ToString(data));
            fecChannel.WriteLine("IN:  " + dp.ToString());
         }
      }
   }
}
