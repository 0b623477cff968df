using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;

namespace WcfSignalService
{
    /// <summary>
    /// Main Service.
    /// </summary>
    public class SignalService : ISignalService
    {
        #region Fields
        private string err = "";
        private static int limitDb = 1;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor of service.
        /// </summary>
        public SignalService()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add data.
        /// </summary>
        /// <param name="dataPack">A data package.</param>
        /// <param name="limit">The limit of elements for one line.</param>
        /// <returns>Status of operation.</returns>
        public bool AddData(DataPack dataPack, int limit = 1)
        {          
            if (string.IsNullOrWhiteSpace(dataPack.PackDescription) || limit < 1)
            {
                return false;
            }
            if (limit > limitDb)
            {
                limit = limitDb;
            }
            try
            {
                using (SignalContext context = new SignalContext())
                {
                    string description = dataPack.PackDescription;
                    if (!context.LineDataSets.Any(x => x.LineDescription == description))
                    {
                        LineDataSet newLine = new LineDataSet()
                        {
                            LineDescription = description,
                            DataPacks = new List<DataPack>() { dataPack },

                        };
                        context.LineDataSets.Add(newLine);
                    }
                    else
                    {
                        LineDataSet line = context.LineDataSets.FirstOrDefault(x => x.LineDescription == description);
                        if (line != null)
                        {
                            line.DataPacks.Add(dataPack);
                            while (line.DataPacks.Count > limit)
                            {
                                context.DataPacks.Remove(line.DataPacks.First());
                            }
                        }
                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                err += ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get data.
        /// </summary>
        /// <param name="lineId">The line description.</param>
        /// <returns>The data.</returns>
        public string[] GetData(string lineId)
        {
            List<string> dataList = new List<string>();
            try
            {
                using (SignalContext context = new SignalContext())
                {
                    foreach (LineDataSet line in context.LineDataSets)
                    {
                        if (line.DataPacks != null && line.DataPacks.Count >= 1)
                        {
                            foreach (DataPack pack in line.DataPacks)
                            {
                                StringBuilder mes = new StringBuilder();
                                mes.AppendLine("PackId: " + pack.PackId);
                                mes.AppendLine("LineId: " + pack.LineDataSet.LineId);
                                mes.AppendLine("Message: " + pack.Message);
                                mes.AppendLine("PackDescription: " + pack.PackDescription);
                                mes.AppendLine("IsReturned: " + pack.IsReturned);
                                mes.AppendLine("Data: " + pack.Data);
                                mes.AppendLine("DateTimeTicks: " + pack.DateTimeTicks);
                                mes.AppendLine("LineDescription: " + pack.LineDataSet.LineDescription);
                                dataList.Add(mes.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new string[]
                {
                    "Error Message: " + ex.Message,
                    "InnerException: "+ex.InnerException
                };
            }
            return dataList.ToArray();
        }

        /// <summary>
        /// Get data of line.
        /// </summary>
        /// <param name="lineId">The line id.</param>
        /// <returns>The data of line.</returns>
        public string[] GetLineData(string lineId)
        {
            List<string> dataList = new List<string>();
            try
            {
                using (SignalContext context = new SignalContext())
                {
                    LineDataSet line = context.LineDataSets.FirstOrDefault(x => x.LineDescription == lineId);
                    foreach (DataPack pack in line?.DataPacks ?? new List<DataPack>())
                    {
                        StringBuilder mes = new StringBuilder();
                        mes.AppendLine("PackId: " + pack.PackId);
                        mes.AppendLine("LineId: " + pack.LineDataSet.LineId);
                        mes.AppendLine("Message: " + pack.Message);
                        mes.AppendLine("PackDescription: " + pack.PackDescription);
                        mes.AppendLine("IsReturned: " + pack.IsReturned);
                        mes.AppendLine("Data: " + pack.Data);
                        mes.AppendLine("DateTimeTicks: " + pack.DateTimeTicks);
                        mes.AppendLine("LineDescription: " + pack.LineDataSet.LineDescription);
                        dataList.Add(mes.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                return new string[]
                {
                    "Error Message: " + ex.Message,
                    "InnerException: "+ex.InnerException
                };
            }
            return dataList.ToArray();
        }

        /// <summary>
        /// Get lines.
        /// </summary>
        /// <returns>The data.</returns>
        public string[] GetLines()
        {
            List<string> lines = new List<string>();
            try
            {
                using (SignalContext context = new SignalContext())
                {
                    lines.AddRange(context.LineDataSets.Select(ld => ld.LineDescription));
                }
            }
            catch
            {
                return null;
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Test connection.
        /// </summary>
        public string TestConnection()
        {
            if (CreateDb())
            {
                return "DbCreated";
            }
            else
            {
                return "DbError:" + err;
            }
        }

        /// <summary>
        /// Sets the db limit.
        /// </summary>
        /// <param name="passw">The password.</param>
        /// <param name="limit">The limit.</param>
        public void SetDbLimit(string passw, int limit)
        {
            if (passw != "ADMIN_PASSWORD_PLACEHOLDER" || limit < 1)
            {
                return;
            }
            limitDb = limit;
        }

        /// <summary>
        /// Drops the db.
        /// </summary>
        /// <param name="passw">The password.</param>
        public void DropDb(string passw)
        {
            if (passw != "ADMIN_PASSWORD_PLACEHOLDER")
            {
                return;
            }
            using (SignalContext context = new SignalContext())
            {
                context.Database.Delete();
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Cleans the Db.
        /// </summary>
        /// <param name="passw">The password.</param>
        public void CleanDb(string passw)
        {
            if (passw != "ADMIN_PASSWORD_PLACEHOLDER")
            {
                return;
            }
            using (SignalContext context = new SignalContext())
            {
                foreach (LineDataSet line in context.LineDataSets)
                {
                    context.DataPacks.RemoveRange(line.DataPacks.ToList());
                }
                context.SaveChanges();
            }
        }

        private bool CreateDb()
        {
            DataPack packTest = new DataPack()
            {
                Data = 0.99,
                DateTimeTicks = DateTime.Now.Ticks,
                PackDescription = "Test",
                Message = "TestMessage"
            };
            return AddData(packTest);
        }

        #endregion
    }

    /// <summary>
    /// The data pack.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DataPack
    {
        /// <summary>
        /// Gets or sets the pack id.
        /// </summary>
        /// <value>
        /// The pack id.
        /// </value>
        [Key]
        [DataMember]
        public int PackId { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the pack description.
        /// </summary>
        /// <value>
        /// The pack description.
        /// </value>
        [DataMember]
        public string PackDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is returned.
        /// </summary>
        /// <value>
        /// <c>true</c> if [is returned]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsReturned { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        [DataMember]
        public double Data { get; set; }

        /// <summary>
        /// Gets or sets the date time ticks.
        /// </summary>
        /// <value>
        /// The date time ticks.
        /// </value>
        [DataMember]
        public long DateTimeTicks { get; set; }

        /// <summary>
        /// Gets or sets the line data set.
        /// </summary>
        /// <value>
        /// The line data set.
        /// </value>
        public virtual LineDataSet LineDataSet { get; set; }
    }

    /// <summary>
    /// Line db set
    /// </summary>
    [DataContract]
    [Serializable]
    public class LineDataSet
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [Key]
        [DataMember]
        public int LineId { get; set; }

        /// <summary>
        /// Gets or sets the line description.
        /// </summary>
        /// <value>
        /// The line description.
        /// </value>
        [DataMember]
        public string LineDescription { get; set; }

        /// <summary>
        /// Gets or sets the pack list.
        /// </summary>
        /// <value>
        /// The pack list.
        /// </value>
        [DataMember]
        public virtual ICollection<DataPack> DataPacks { get; set; }
    }

    /// <summary>
    /// The Db context.
    /// </summary>
    [DataContract]
    public class SignalContext : DbContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalContext"/> class.
        /// </summary>
        public SignalContext()
            : base("SignalContext")
        {
        }

        /// <summary>
        /// Gets or sets the data packs.
        /// </summary>
        /// <value>
        /// The data packs.
        /// </value>
        [DataMember]
        public DbSet<DataPack> DataPacks { get; set; }

        /// <summary>
        /// Gets or sets the line data sets.
        /// </summary>
        /// <value>
        /// The line data sets.
        /// </value>
        [DataMember]
        public DbSet<LineDataSet> LineDataSets { get; set; }
    }

    /// <summary>
    /// Connection.
    /// </summary>
    [ServiceContract]
    public interface ISignalService
    {
        /// <summary>
        /// Add data to db.
        /// </summary>
        /// <param name="dataPack">A data pack.</param>
        /// <param name="limit">The limit of elements for one line.</param>
        /// <returns>Status of operation.</returns>
        [OperationContract]
        bool AddData(DataPack dataPack, int limit);

        /// <summary>
        /// Gets the data of all lines.
        /// </summary>
        /// <param name="lineId">The line id.</param>
        [OperationContract]
        string[] GetData(string lineId);

        /// <summary>
        /// Gets the line data.
        /// </summary>
        /// <param name="lineId">The line id.</param>
        [OperationContract]
        string[] GetLineData(String lineId);

        /// <summary>
        /// Gets the line descriptions.
        /// </summary>
        [OperationContract]
        string[] GetLines();

        /// <summary>
        /// Tests the connection.
        /// </summary>
        /// <returns>String of status.</returns>
        [OperationContract]
        string TestConnection();

        /// <summary>
        /// Sets the db limit.
        /// </summary>
        /// <param name="passw">The password.</param>
        /// <param name="limit">The limit to line.</param>
        [OperationContract]
        void SetDbLimit(string passw, int limit);

        /// <summary>
        /// Drops the database.
        /// </summary>
        /// <param name="passw">The password.</param>
        [OperationContract]
        void DropDb(string passw);

        /// <summary>
        /// Cleans the database.
        /// </summary>
        /// <param name="passw">The password.</param>
        [OperationContract]
        void CleanDb(string passw);
    }
}
