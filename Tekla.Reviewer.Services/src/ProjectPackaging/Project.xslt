<?xml version="1.0" encoding="utf-8"?>
<!-- Copies an imported project file, giving it the identifier, name prefix and timestamp of the import. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="identifier"/>
  <xsl:param name="namePrefix"/>
  <xsl:param name="timestamp"/>
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="/Project/Identifier">
    <Identifier><xsl:value-of select="$identifier"/></Identifier>
  </xsl:template>
  <xsl:template match="/Project/Name">
    <Name><xsl:value-of select="concat($namePrefix, .)"/></Name>
  </xsl:template>
  <xsl:template match="/Project/Timestamp">
    <Timestamp><xsl:value-of select="$timestamp"/></Timestamp>
  </xsl:template>
</xsl:stylesheet>
