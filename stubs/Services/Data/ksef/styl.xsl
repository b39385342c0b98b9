<?xml version="1.0" encoding="UTF-8"?>
<!-- Stand-in for the visualisation stylesheet of the structured invoice: each part of the document with its fields and values. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="UTF-8" indent="yes"/>
  <xsl:template match="/">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=utf-8"/>
        <title>Faktura <xsl:value-of select="//*[local-name()='Fa']/*[local-name()='P_2']"/></title>
        <style>body { font-family: Arial, sans-serif; font-size: 10pt } fieldset { margin: 6px 0 } th { text-align: left; font-weight: normal; color: #555; padding-right: 12px }</style>
      </head>
      <body>
        <h2>Faktura <xsl:value-of select="//*[local-name()='Fa']/*[local-name()='P_2']"/></h2>
        <xsl:apply-templates select="*"/>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="*[*]">
    <fieldset>
      <legend><b><xsl:value-of select="local-name()"/></b></legend>
      <table><xsl:apply-templates select="*[not(*)]"/></table>
      <xsl:apply-templates select="*[*]"/>
    </fieldset>
  </xsl:template>
  <xsl:template match="*">
    <tr>
      <th><xsl:value-of select="local-name()"/><xsl:for-each select="@*"> (<xsl:value-of select="local-name()"/>: <xsl:value-of select="."/>)</xsl:for-each></th>
      <td><xsl:value-of select="."/></td>
    </tr>
  </xsl:template>
</xsl:stylesheet>
