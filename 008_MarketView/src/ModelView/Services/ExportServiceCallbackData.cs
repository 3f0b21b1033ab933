/*
 * Plain mutable holder for stage progress numbers, the object currently handled and a Cancel flag.
 * It has no logic, so the numbers and the flag mean only what the code that reads and writes them
 * makes them mean.
 */
using System;
using System.ServiceModel;
using Newtonsoft.Json;
using ModelView.Models;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace ModelView.Services
{
    public class ExportServiceCallbackData
    {
        public int Stage
        {
            get;
            set;
        }

        public int StageTotal
        {
            get;
            set;
        }

        public int StageCounter
        {
            get;
            set;
        }

        public Object CurrentObject
        {
            get;
            set;
        }

        public Boolean Cancel
        {
            get;
            set;
        }
    }
}
