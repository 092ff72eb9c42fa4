<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the filled data template into an HTML page: a heading and a table of the parameters. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:template match="/DeviceData">
    <html>
      <head><title><xsl:value-of select="Title" /></title></head>
      <body style="font-family: Arial, sans-serif">
        <h1><xsl:value-of select="Title" /></h1>
        <table border="1" cellpadding="4" cellspacing="0">
          <tr><td><b>Parameter</b></td><td><b>Value</b></td><td><b>Unit</b></td></tr>
          <xsl:for-each select="Parameter">
            <tr><td><xsl:value-of select="Label" /></td><td><xsl:value-of select="Value" /></td><td><xsl:value-of select="Unit" /></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
