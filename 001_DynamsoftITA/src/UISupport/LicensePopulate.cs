/*
 * Builds the grid model for a license list: a header list with five data columns plus a
 * delete-image column, and a value list with one string row per license shown. GetLicenseGrid
 * calls LoadHeaderList before LoadValueList on the same GridInfo. Each row's array slots follow
 * the GridHeaderColumn order, so headers and values line up by position. Trial licenses are left
 * out when the trial license is not in use, and only the first starter named-user license gets a
 * row. Expiration dates are shifted by the configured time zone and formatted with the configured
 * date format.
 */
using System;
using System.Collections;
using System.Globalization;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	public class LicensePopulate  
	{
        /// <summary>
        /// Column indexes for the grid. Each header uses the matching value, and each value row
        /// fills array slots 0 to 4 in this order.
        /// </summary>
        public enum GridHeaderColumn
        {
            LicenseId = 0,
            SerialNumber,
            Type,
            Count,
            ExpirationDate,
            __Last
        }
        private DbProvider  m_objDbProvider;
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }
        public LicensePopulate(DbProvider objDbProvider)
		{
            m_objDbProvider = objDbProvider;
		}
        /// <summary>
        /// Set license grid header and value
        /// </summary>
        public GridInfo GetLicenseGrid()
        {
            GridInfo gridInfo = new GridInfo();
            LoadHeaderList(gridInfo);
            LoadValueList(gridInfo);
            return gridInfo;
        }
        private void LoadHeaderList(GridInfo gridInfo)
        {
            ArrayList headerList = new ArrayList();
            GridHeader objGridHeader;
            // iColIndex is LicenseId (0), so the delete header string built below works out to
            // "LicenseId,0".
            int iColIndex = (int)GridHeaderColumn.LicenseId;

            /* #columnID */
            objGridHeader = new GridHeader((int)GridHeaderColumn.LicenseId, "", EnumDisplayFormat.enumPlainText);
            // The id column is hidden with zero absolute width, so the id stays in each row
            // without being shown.
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            headerList.Add(objGridHeader);

            objGridHeader = new GridHeader(
                (int)GridHeaderColumn.SerialNumber,
                "Serial Number",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(true);
            objGridHeader.SetWidth(45);
            headerList.Add(objGridHeader);

            objGridHeader = new GridHeader(
                (int)GridHeaderColumn.Type,
                "License Type",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(true);
            objGridHeader.SetWidth(10);
            headerList.Add(objGridHeader);
            
            objGridHeader = new GridHeader(
                (int)GridHeaderColumn.Count,
                "Count",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(true);
            objGridHeader.SetWidth(5);
            headerList.Add(objGridHeader);

            objGridHeader = new GridHeader(
                (int)GridHeaderColumn.ExpirationDate,
                "Expiration Date",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(true);
            objGridHeader.SetWidth(15);
            headerList.Add(objGridHeader);

            string strHeaderString = "LicenseId,"
                + iColIndex;

            // The delete column links to the license delete page and is added after the five
            // GridHeaderColumn headers.
            objGridHeader = new ImageGridHeader(
                "Delete",
                "../SystemSettingManage/LicenseDelete.aspx",
                strHeaderString,
                PopulatePublic.GetImageUrl(EnumImageName.enumDelete),
                5);
            headerList.Add(objGridHeader);
            gridInfo.SetHeaderList(headerList);
        }
        private void LoadValueList(GridInfo gridInfo)
        {
            ArrayList licenseGridList = new ArrayList();
            Licenses licenses = new Licenses(m_objDbProvider);
            // Read once before the loop, so every trial license is judged against the same
            // setting.
            bool isUseTrialLicense = licenses.IsUseTrialLicense();
            IList licenseList = licenses.GetAllLicenses();
            // Tracks whether a starter named-user license already has a row. Later ones are
            // skipped, so at most one such row appears.
            bool bStarterNamedUserAdded = false;
            if (licenseList!= null && licenseList.Count >0 )
            { 
            for (int i=0;i<licenseList.Count;i++)
            {
                // Any exception while building a row drops only that license, and the loop carries
                // on with the next one.
                try
                {    
                //Filter trial license.
                License objLicense = (License) licenseList[i];
                if(objLicense.GetLicenseType() == EnumLicense.enumTrial && !isUseTrialLicense)
                {
                    continue;
                }
                if (objLicense.IsStarterNamedUser())
                {
                    if (bStarterNamedUserAdded)
                    {
                        continue; //We should only one only record for Starter Named User
                    }
                    else
                    {
                        bStarterNamedUserAdded = true;
                    }
                }
                // Slots follow GridHeaderColumn: id, serial number, type label, count, expiration
                // text. A license type not named in the switches leaves the type and count slots
                // null.
                string[] licenseGridArray = new string[5];
               
                licenseGridArray[0] = objLicense.GetLicenseId().ToString();
                licenseGridArray[1]= objLicense.GetSerialNumber();

                switch(objLicense.GetLicenseType())
                {
                    case EnumLicense.enumNamedUser:
                        licenseGridArray[2] = "Named User";
                        break;
                    case EnumLicense.enumTrial:
                        licenseGridArray[2] = "Trial";
                        break;
                    case EnumLicense.enumMaintenance:
                        licenseGridArray[2] = "Maintenance";
                        break;
                    case EnumLicense.enumSite:
                        licenseGridArray[2] = "Site";
                        break;
                    case EnumLicense.enumCustomerUser:
                        licenseGridArray[2] = "Customer";
                        break;
                }


                // Trial, named-user and customer licenses show their count, maintenance shows an
                // empty string, and site shows "Unlimited".
                switch(objLicense.GetLicenseType())
                {
                    case EnumLicense.enumTrial:
                    case EnumLicense.enumNamedUser:
                        licenseGridArray[3] = objLicense.GetCount().ToString();
                        break;
                    case EnumLicense.enumMaintenance:
                        licenseGridArray[3] = "";//N/A
                        break;
                    case EnumLicense.enumSite:  //Unlimited
                        licenseGridArray[3] = "Unlimited";
                        break;
                    case EnumLicense.enumCustomerUser:
                        licenseGridArray[3] =objLicense.GetCount().ToString();
                        break;
                }
                        

                // Only trial and maintenance licenses show an expiration date; every other type
                // gets an empty string.
                if ((objLicense.GetLicenseType() == EnumLicense.enumTrial) || (objLicense.GetLicenseType() == EnumLicense.enumMaintenance))
                {
                    if (objLicense.IsExpired() )
                    {
                        DateTime dtExpire = objLicense.GetExpireDate();
                        GeneralConfiguration objGlobalConfig = new GeneralConfiguration(m_objDbProvider);
                        // The ChangeTimeZone result is treated as hours and multiplied by 60 to
                        // get the minutes added. For example, a value of 8 adds 480 minutes,
                        // moving 23:00 on one day to 07:00 on the next, so the shown date changes.
                        dtExpire = dtExpire.AddMinutes(Convert.ToDouble(objGlobalConfig.ChangeTimeZone(objGlobalConfig.GetTimeZone()))*60);
                        // Only the date part is kept. It is formatted with the invariant culture,
                        // so the configured pattern alone decides the text, and an expired license
                        // reads "Expired(" followed by that date and ")".
                        System.DateTime d2 = new System.DateTime(dtExpire.Date.Ticks);
                        string strTime = d2.ToString(objGlobalConfig.GetDateFormat(),System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        licenseGridArray[4]= "Expired("+strTime+")";
                    }
                    else
                    {
                        DateTime dtExpire = objLicense.GetExpireDate();
                        GeneralConfiguration objGlobalConfig = new GeneralConfiguration(m_objDbProvider);
                        dtExpire = dtExpire.AddMinutes(Convert.ToDouble(objGlobalConfig.ChangeTimeZone(objGlobalConfig.GetTimeZone()))*60);
                        string strTime = dtExpire.Date.ToString(objGlobalConfig.GetDateFormat(),System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        licenseGridArray[4]=strTime;
                    }
                }
                else
                {
                    licenseGridArray[4] ="";
                }

                licenseGridList.Add(licenseGridArray);
                }
                catch (Exception) 
                {
                }
        }
            }
            gridInfo.SetValueList(licenseGridList);
            // The footer total counts only the rows actually added, after filtering and after rows
            // dropped by exceptions.
            gridInfo.GetFooter().SetTotalRecords(licenseGridList.Count);//add total record number in grid's footer.
        }
	}
}
